/*
 * Plays a random clip from listAudioWow; Modules.CheckPlayWow calls it every timePlayWow counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomWowAudio : MonoBehaviour
{
    public List<AudioClip> listAudioWow;

    public void CallPlay()
    {
        transform.GetComponent<AudioSource>().clip = listAudioWow[Random.Range(0, listAudioWow.Count)];
        transform.GetComponent<AudioSource>().Play();
    }
}
