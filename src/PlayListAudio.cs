/*
 * Three clip pools for one AudioSource on this object. Each method assigns a uniformly random clip
 * from its pool and plays it, restarting the source. Each pool must be non-empty, because indexing
 * an empty list fails.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayListAudio : MonoBehaviour
{
    public List<AudioClip> audioCreate;
    public List<AudioClip> audioGoes;
    public List<AudioClip> audioDone;

    public void PlayAudioCreate()
    {
        transform.GetComponent<AudioSource>().clip = audioCreate[Random.Range(0, audioCreate.Count)];
        transform.GetComponent<AudioSource>().Play();
    }

    public void PlayAudioGoes()
    {
        transform.GetComponent<AudioSource>().clip = audioGoes[Random.Range(0, audioGoes.Count)];
        transform.GetComponent<AudioSource>().Play();
    }

    public void PlayAudioDone()
    {
        transform.GetComponent<AudioSource>().clip = audioDone[Random.Range(0, audioDone.Count)];
        transform.GetComponent<AudioSource>().Play();
    }
}
