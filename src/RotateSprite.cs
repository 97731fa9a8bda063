/*
 * Spins the object about its local z axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class RotateSprite : MonoBehaviour
{
    [SerializeField]
    private float rotationSpeed = 100;

    void Update()
    {
        transform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime, Space.Self);
    }
}
