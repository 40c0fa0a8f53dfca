/*
 * Oscillates the object around its starting local position with a sine per axis, driven by the
 * time since the level loaded. With circular set, the Y axis uses cosine, so equal X and Y
 * frequencies and distances trace a circle.
 */
using UnityEngine;

public class TrignometricMovement : MonoBehaviour
{
    public Vector3 Distance;
    public Vector3 MovementFrequency;
    Vector3 Moveposition;
    private Vector3 startPosition;

    public bool circular;

    void Start()
    {
        startPosition = this.transform.localPosition;
    }

    void Update()
    {
        // Example: Distance.x 2 with frequency 1 swings X between start -2 and start +2 over a
        // period of 2π, about 6.3 s.
        Moveposition.x = startPosition.x + Mathf.Sin(Time.timeSinceLevelLoad * MovementFrequency.x) * Distance.x;
        if (circular)
        {
            Moveposition.y = startPosition.y + Mathf.Cos(Time.timeSinceLevelLoad * MovementFrequency.y) * Distance.y;
        }
        else
        {
            Moveposition.y = startPosition.y + Mathf.Sin(Time.timeSinceLevelLoad * MovementFrequency.y) * Distance.y;
        }
        Moveposition.z = startPosition.z + Mathf.Sin(Time.timeSinceLevelLoad * MovementFrequency.z) * Distance.z;
        this.transform.localPosition = new Vector3(Moveposition.x, Moveposition.y, Moveposition.z);
    }
}
