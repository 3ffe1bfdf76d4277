/*
 * Drives the blast left by a bomb powerup or a mine. Its trigger collider stays off until
 * playAndKillBombDestroy, started by BallsManager, turns it on. For larger groups it also turns on
 * the GenericTagB and GenericTagD child colliders, then shuts every collider off one frame later.
 * While a collider is on, each active ball it touches is killed through killByBomb when isBomb is
 * set, and pushed upward otherwise. Meanwhile the plane under BallsManager shakes for a time that
 * grows with group size.
 */
using System;
using UnityEngine;

public class BombManager : MonoBehaviour
{

    static System.Random dice = new System.Random();

    /// <summary>
    /// Passed as the depth of each kill, so it also sets the effect delay of those balls.
    /// </summary>
    public int bombRadius;
    private BallsManager ballsManager;

    public bool isBomb;
    /// <summary>
    /// playAndKillBombDestroy overwrites this before shake starts, so shake reads the group-sized
    /// value.
    /// </summary>
    private float shakeDuration = 0.3f;

    void Awake()
    {
        // Nothing can be hit until the blast coroutine turns this on.
        GetComponent<Collider>().enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Equals(null) also catches a Unity object that has already been destroyed.
        if (other.CompareTag("Ball") && other.gameObject != null && ! other.gameObject.Equals(null) && other.gameObject.activeInHierarchy)
        {
            if ( isBomb )
            {
                getBallsManager().killByBomb(other.gameObject, bombRadius);
            } else
            {
                Rigidbody otherRigidbody = other.gameObject.GetComponent<Rigidbody>();
                // Next(2, 5) gives an upward velocity change of 2 to 4.
                otherRigidbody.AddRelativeForce(Vector3.up * dice.Next(2, 5), ForceMode.VelocityChange);
            }

        }
    }

    private BallsManager getBallsManager()
    {
        if (ballsManager == null)
        {
            ballsManager = GetComponentInParent<BallsManager>();
        }
        return ballsManager;
    }

    public System.Collections.IEnumerator playAndKillBombDestroy(GameObject ball, IDestroyParticleInterface destroyParticle, int depth, int connectedBallsCount, AudioManager audioMgr )
    {
        if ( depth > 1 )
        {
            yield return new WaitForSeconds(depth / 35f);
        }

        GetComponent<Collider>().enabled = true;
        shakeDuration = 1.5f;

        // A group of 7 gives a 3 s shake, and a group of 12 also turns on the GenericTagD collider
        // and gives 5 s.
        if (connectedBallsCount > 5)
        {
            GenericTagB taggedObj = GetComponentInChildren<GenericTagB>();
            taggedObj.gameObject.GetComponent<Collider>().enabled = true;
            shakeDuration = 3f;
        }

        if (connectedBallsCount >= 10)
        {
            GenericTagD taggedObj = GetComponentInChildren<GenericTagD>();
            taggedObj.gameObject.GetComponent<Collider>().enabled = true;
            shakeDuration = 5f;
        }

        // One physics step lets the colliders just turned on report their triggers.
        yield return new WaitForFixedUpdate();

        StartCoroutine(shake());
        destroyParticle.play();

        audioMgr.playBombDestroy(connectedBallsCount);

        yield return null;
        // Every collider in the hierarchy is turned off after one more frame, so only balls inside
        // during that window are hit.
        Collider[] allColliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in allColliders) {
            collider.enabled = false;
        }
        GetComponent<Collider>().enabled = false;
        

        yield return new WaitForSeconds(destroyParticle.getWaitTime());
        destroyParticle.stop();

        ball.SetActive(false);
        Destroy(ball);
    }

    public System.Collections.IEnumerator shake()
    {
        GameObject plane = getBallsManager().gameObject.GetComponentInChildren<PlaneTag>().gameObject;

        float shakeStart = Time.time;

        while (Time.time < (shakeStart + shakeDuration))
        {
            plane.transform.position = new Vector3(shakeOffset(), shakeOffset(), shakeOffset());

            yield return new WaitForSeconds(0.1f);
        }

        plane.transform.position = Vector3.zero;
    }

    private float shakeOffset()
    {
        int number = dice.Next(3);
        float value = 0;
        if (number == 1)
        {
            value = 0.05f;
        }
        else if (number == 2)
        {
            value = -0.05f;
        }
        return value;
    }



}
