/*
 * Spins its object steadily around a random axis picked in Awake.
 */
using UnityEngine;

public class InnerBall : MonoBehaviour
{

    private static System.Random rand = new System.Random();
    private Vector3 direction;
    public float rotationSpeed = 99;

    void Awake()
    {
        // Each component lies in [0, 1), so no axis turns backwards. Rotate reads the vector as
        // Euler degrees; with rotationSpeed 99, a component of 0.5 turns about 49.5 degrees per
        // second.
        this.direction = new Vector3((float)rand.NextDouble(), (float)rand.NextDouble() ,(float)rand.NextDouble());
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(this.direction * Time.deltaTime * rotationSpeed);
    }
}
