/*
 * Countdown bar for a round. CallStart sets the remaining time as a fraction of timeMax and starts
 * the countdown in Update. A warning sound starts once timePlayAudio seconds remain, and reaching
 * zero calls KnifeScript.SetGameOver. StopProcess halts the countdown and remembers where the
 * sound paused, so the next CallStart resumes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{
    public Image timeProcess;
    public float timeMax = 150;
    public float timePlayAudio = 10;
    private float timeRun = 0;
    private bool timeStart = false;

    private bool playAudio = false;

    private int timePause = 0;

    public void CallStart(float percentTime)
    {
        float oldPercent = timeRun / timeMax;
        // The fraction can only raise the remaining time: with timeMax 150 and 45 s left (0.3),
        // CallStart(0.2f) keeps 45 s while CallStart(0.5f) sets 75 s.
        if (percentTime < oldPercent) percentTime = oldPercent;
        timeRun = timeMax * percentTime;
        timeProcess.fillAmount = timeRun / timeMax;
        timeStart = true;
        playAudio = false;
        GetComponent<AudioSource>().timeSamples = timePause;
    }

    public void StopProcess()
    {
        timeStart = false;
        if (GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Pause();
            timePause = GetComponent<AudioSource>().timeSamples;
        }
        else timePause = 0;
    }

    private void Update()
    {
        if (timeStart == false) return;
        timeRun -= Time.deltaTime;
        if (timeRun <= timePlayAudio && playAudio == false)
        {
            GetComponent<AudioSource>().Play();
            playAudio = true;
        }
        if (timeRun <= 0)
        {
            FindObjectOfType<KnifeScript>().SetGameOver();
            timeStart = false;
            timeRun = 0;
        }
        timeProcess.fillAmount = timeRun / timeMax;
    }
}
