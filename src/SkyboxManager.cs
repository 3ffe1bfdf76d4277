/*
 * Loads the level's named skybox material from Resources and applies it globally.
 */
using UnityEngine;

public class SkyboxManager : MonoBehaviour {
	public void setup(Level level) {
		Material skybox = Resources.Load("Materials/Skyboxes/" + level.skyboxName, typeof(Material)) as Material;
		RenderSettings.skybox = skybox;
	}
}
