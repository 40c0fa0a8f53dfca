/*
 * Holds an inspector firstCoin value; Awake is empty, so nothing else happens.
 */
using UnityEngine;

public class TestCoin : MonoBehaviour
{
    public int firstCoin = 0;
    void Awake()
    {
    }
}
