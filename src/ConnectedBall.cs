using System;
using UnityEngine;

/// <summary>
/// A ball paired with a depth. Position, colour and kind are read once here; later moves of the
/// GameObject are not reflected.
/// </summary>
public class ConnectedBall
{
  public ConnectedBall(int depth, GameObject gameObject)
  {
    this.Depth = depth;
    this.GameObject = gameObject;
    this.Position = gameObject.transform.position;
      
    BallMaterialManager bmm = gameObject.GetComponent<BallMaterialManager>();
      
    this.ballColour = bmm.mainBallColour;
      
    // check for powerup,
    if (bmm.mainBallColour.powerup) {
      // for twin, use it inner circle's colour
      // for rainbow, treat as wildcards
      if (bmm.mainBallColour.Equals(BallColour.PowerupTwin)) {
        GameObject tray = gameObject.GetComponentInChildren<GenericTagA>().gameObject;
        this.colour = tray.GetComponent<Renderer>().material.color;
      }
      else if (bmm.mainBallColour.Equals(BallColour.PowerupRainbow)) {
        this.colour = Color.cyan;
      }
    }
    else if (!bmm.mainBallColour.special) {
			// watch out for special ball, the materials are arranged differently
      this.colour = gameObject.GetComponent<Renderer>().material.color;
    }
  }

  public int Depth
  {
    get;
    private set;
  }

  public Vector3 Position
  {
     get;
     private set;
  }

  public GameObject GameObject
  {
     get;
     private set;
  }

  public Color colour
  {
     get;
     private set;
  }

  public BallColour ballColour
  {
     get;
     private set;
  }
}
