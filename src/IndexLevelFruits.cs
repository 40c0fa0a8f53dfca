/*
 * Serializable record pairing a prefab index with the level that unlocks it and an optional
 * announcement box.
 */
using UnityEngine;

[System.Serializable]
public class IndexLevelFruits
{
    public int index;
    public int level;
    public GameObject boxShow;
    public IndexLevelFruits(int indexInput, int levelInput, GameObject boxShowInput)
    {
        index = indexInput;
        level = levelInput;
        boxShow = boxShowInput;
    }
}
