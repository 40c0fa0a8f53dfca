using UnityEngine;

/// <summary>
/// The StorePos class simply stores the positions of each fruittemplates for cached use
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(FruitGenerator))]
public class StorePos : MonoBehaviour
{
    FruitGenerator fg;

    // Use this for initialization
    void Start()
    {
        // ExecuteInEditMode also runs this in the editor; children changed afterwards are only
        // picked up when Start runs again.
        fg = GetComponent<FruitGenerator>();

        // this generates a return array (fg.Pos) that changes to a length that the number of childs as FruitGenerator
        fg.Pos = new Vector3[transform.childCount];
        for (int i = 0; i < fg.Pos.Length; i++)
        {
            fg.Pos[i] = transform.GetChild(i).localPosition;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
