/*
 * Timed triple-speed bonus. CallWatchAd selects reward type 2 unless a bonus is already running,
 * and Modules.RewardVideo then calls CallStart. CallStart sets Modules.xSpeed to 3 for timeShow
 * seconds and shows the bar. Update counts down, draining the fill, and restores speed 1 at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class XSpeedController : MonoBehaviour
{
    public float timeShow = 120;
    public Image process;

    private float runProcess = 0;
    private bool startRun = false;

    public Animator myAni;
    public void CallWatchAd()
    {
        if (runProcess > 0) return;
        Modules.typeReward = 2;
    }

    public void CallStart()
    {
        runProcess = timeShow;
        process.fillAmount = 1;
        Modules.xSpeed = 3;
        startRun = true;
        GetComponent<Animator>().Play("Bar3XProcessShow");
    }

    void Update()
    {
        if (startRun == false) return;
        // The countdown pauses while myAni is in its ManiMenuIntro state.
        if (myAni.GetCurrentAnimatorStateInfo(0).IsName("ManiMenuIntro")) return;
        runProcess -= Time.deltaTime;
        if (runProcess <= 0)
        {
            runProcess = 0;
            Modules.xSpeed = 1;
            startRun = false;
            GetComponent<Animator>().Play("Bar3XProcessHide");
        }

        process.fillAmount = runProcess / timeShow;
    }
}
