using UnityEngine;

public class FruitGenerator : MonoBehaviour
{
    // The local positions of the fruit templates, filled by StorePos.
    public Vector3[] Pos;
}
