using System.Linq;
using UnityEngine;

/// <summary>The project's own layers and tags (Unity keeps them in the project settings).</summary>
public static class ProjectSettings
{
    public const string BallTag = "Ball", BottomWallTag = "BottomWall", GroundTag = "Ground", MainCameraTag = "MainCamera";
    public static readonly string[] UserLayers = { "Ball", "Plane" };

    /// <summary>User layers start at 8, after Unity's built-in ones.</summary>
    public static void Apply()
    {
        LayerMask.layers = LayerMask.layers.Take(6).Concat(new[] { "", "" }).Concat(UserLayers).ToArray();
    }
}
