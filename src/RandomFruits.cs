/*
 * Spawns one fruit or bomb prefab as a child when the object starts. With haveBoom set, one start
 * in five spawns a bomb. Both paths pick an index into the Modules prefab lists and re-roll while
 * that index appears in the unlock table with a level above the saved LevCount. An index absent
 * from the table is always allowed.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomFruits : MonoBehaviour
{
    /// <summary>
    /// -1 means pick at random; a preset index is kept if it is unlocked and is otherwise replaced
    /// by a random one.
    /// </summary>
    public int indexFruits = -1;

    public bool haveBoom = false;
    void Start()
    {
        if (haveBoom)
        {
            int indexCheck = Random.Range(0, 5);
            if (indexCheck == 0) CreateBooms();
            else CreateFruits();
        }
        else CreateFruits();
    }

    void CreateFruits()
    {
        int levelCount = PlayerPrefs.GetInt("LevCount");
        bool checkIndex = true;
        while (checkIndex)
        {
            checkIndex = false;
            if (indexFruits == -1) indexFruits = Random.Range(0, Modules.listFriuts.Count);
            for (int i = 0; i < Modules.listIndexFruits.Count; i++)
            {
                if (indexFruits == Modules.listIndexFruits[i].index)
                {
                    if (levelCount < Modules.listIndexFruits[i].level)
                    {
                        checkIndex = true;
                        indexFruits = -1;
                    }
                    break;
                }
            }
        }
        Instantiate(Modules.listFriuts[indexFruits], transform);
        // Counts every fruit spawned; bombs are not counted.
        Modules.TotalFruit++;
    }

    void CreateBooms()
    {
        int levelCount = PlayerPrefs.GetInt("LevCount");
        bool checkIndex = true;
        while (checkIndex)
        {
            checkIndex = false;
            if (indexFruits == -1)
            {
                int checkBoom = Random.Range(0, 4);
                // Bomb prefab 1 is chosen one time in four, prefab 0 otherwise.
                if (checkBoom == 0) indexFruits = 1;
                else indexFruits = 0;
            }

            for (int i = 0; i < Modules.listIndexBooms.Count; i++)
            {
                if (indexFruits == Modules.listIndexBooms[i].index)
                {
                    if (levelCount < Modules.listIndexBooms[i].level)
                    {
                        checkIndex = true;
                        indexFruits = -1;
                    }
                    break;
                }
            }
        }
        Instantiate(Modules.listBooms[indexFruits], transform);
    }
}
