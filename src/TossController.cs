/*
 * Periodically releases a random child toss slot. TossFruits first drops the indices whose first
 * child no longer holds anything. It then activates a random remaining slot, enables its Animator
 * and reschedules itself every timeCheck seconds until no slot is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class TossController : MonoBehaviour
{
    public float timeStart = 1;
    public float timeCheck = 1;


    private List<int> indexCanToss;
    // Use this for initialization
    void Start()
    {
        indexCanToss = new List<int>();
        for (int i = 0; i < transform.childCount; i++) indexCanToss.Add(i);
        Invoke("TossFruits", timeStart);
    }


    void TossFruits()
    {
        for (int i = 0; i < indexCanToss.Count; i++)
        {
            if (transform.GetChild(indexCanToss[i]).GetChild(0).childCount <= 0)
            {
                indexCanToss.RemoveAt(i);
                // Step back after RemoveAt so the element shifted into position i is not skipped.
                i--;
            }
        }
        if (indexCanToss.Count > 0)
        {
            int indexFinal = Random.Range(0, indexCanToss.Count);
            transform.GetChild(indexCanToss[indexFinal]).gameObject.SetActive(true);
            transform.GetChild(indexCanToss[indexFinal]).GetComponent<Animator>().enabled = true;
            Invoke("TossFruits", timeCheck);
        }
    }
}
