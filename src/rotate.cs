/*
 * Spins the object about its local up axis at rotationSpeed degrees per second, on each physics
 * step.
 */
using UnityEngine;

public class rotate : MonoBehaviour
{
    public float rotationSpeed = 10;
    void FixedUpdate()
    {
        transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
    }
}
