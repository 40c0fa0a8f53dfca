/*
 * Life icons are children of this object. Start clones the first child until there are maxLife of
 * them, ReductLife plays the loss animation on the next icons in order, and CheckGameOver reports
 * true once every icon has been used.
 */
using UnityEngine;

public class LifeController : MonoBehaviour
{
    public int maxLife = 2;
    private int indexNow = 0;

    void Start()
    {
        for (int i = 1; i < maxLife; i++) Instantiate(transform.GetChild(0).gameObject, transform);
        print("zhuye");
    }

    public void ResetLife()
    {
        foreach (Transform life in transform) life.GetComponent<Animator>().Play("BGLifeIdle", 0, 0);
        indexNow = 0;
    }

    public void ReductLife(int numReduct)
    {
        for (int i = 0; i < numReduct; i++)
        {
            if (indexNow >= transform.childCount) break;
            transform.GetChild(indexNow).GetComponent<Animator>().Play("BGLifePlay", 0, 0);
            indexNow++;
        }
    }

    public bool CheckGameOver()
    {
        if (indexNow >= transform.childCount) return true;
        return false;
    }
}
