/*
 * Spins the object about Z at speedRotate degrees per second, clockwise for the negative default.
 */
using UnityEngine;

public class RotateWeapon : MonoBehaviour
{
    public float speedRotate = -200f;
    void Update()
    {
        transform.Rotate(0, 0, speedRotate * Time.deltaTime);
    }
}
