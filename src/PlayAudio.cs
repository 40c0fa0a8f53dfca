/*
 * Starts playback of the AudioSource found on the assigned myAudio object.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour
{
    public GameObject myAudio;
    public void CallPlayAudio()
    {
        myAudio.GetComponent<AudioSource>().Play();
    }
}
