/*
 * Runs the earthquake left by a special earthquake ball. While its sphere trigger is on, every
 * active ball except the upcoming one gets an upward impulse on each physics step it stays inside.
 * BallsManager starts playAndKillEarthquakeDestroy, which sizes force, radius and shake time by
 * group size and turns the collider on. It then shakes the plane and plays the effect, and after
 * the shake time turns the collider off and destroys the object.
 */
using UnityEngine;
using System;

public class EarthquakeManager : MonoBehaviour {

    static System.Random dice = new System.Random();

    private BallsManager ballsManager;
    private float force = 0.1f;
    private float shakeDuration = 0.3f;

    void Awake()
    {
        GetComponent<Collider>().enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        ballCollided(other);
    }

    /// <summary>
    /// Handling Stay as well as Enter keeps pushing balls for as long as they remain inside the
    /// radius.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        ballCollided(other);
    }

    private void ballCollided(Collider other)
    {
        if (other.CompareTag("Ball") && other.gameObject != null && !other.gameObject.Equals(null) && other.gameObject.activeInHierarchy)
        {
            BallManager ballManager = other.gameObject.GetComponent<BallManager>();
            // The upcoming ball is left where it is.
            if (ballManager.isUpcomingBall == false)
            {
                Rigidbody otherRigidbody = other.gameObject.GetComponent<Rigidbody>();
                otherRigidbody.AddRelativeForce(Vector3.up * force, ForceMode.Impulse);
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


    public System.Collections.IEnumerator playAndKillEarthquakeDestroy(GameObject ball, IDestroyParticleInterface destroyParticle, int depth, int connectedBallsCount, AudioManager audioMgr)
    {
        if (depth > 1)
        {
            yield return new WaitForSeconds(depth / 35f);
        }

        SphereCollider collider = GetComponent<SphereCollider>();

        // Up to 5 balls gives force 0.1, radius 0.3 and 1.5 s. 6 to 9 balls gives 0.2, 0.4 and 2
        // s. 10 or more gives 0.3, 0.5 and 3 s.
        if (connectedBallsCount <= 5)
        {
            force = 0.1f;
            collider.radius = 0.3f;
            shakeDuration = 1.5f;
        }
        else if (connectedBallsCount < 10)
        {
            force = 0.2f;
            collider.radius = 0.4f;
            shakeDuration = 2f;
        }
        else
        {
            force = 0.3f;
            collider.radius = 0.5f;
            shakeDuration = 3f;
        }

        collider.enabled = true;

        StartCoroutine(shake());
        destroyParticle.play();

        audioMgr.playEarthquakeDestroy( connectedBallsCount );

        // The collider stays on for the shake time, not for the effect's own wait time.
        yield return new WaitForSeconds(shakeDuration );
        collider.enabled = false;

        destroyParticle.stop();

        ball.SetActive(false);
        Destroy(ball);
    }

    /// <summary>
    /// Every 0.1 s it moves the plane by -0.05, 0 or 0.05 on each axis, then puts it back at the
    /// origin.
    /// </summary>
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
        if ( number == 1 )
        {
            value = 0.05f;
        }
        else if ( number == 2 )
        {
            value = -0.05f;
        }
        return value;
    }
}
