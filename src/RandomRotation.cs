/*
 * Spins a HingeJoint2D through its motor. Shortly after Start, CreateSpin attaches the first child
 * of each child to this body and picks a mode. One mode uses random motor speeds re-chosen every
 * few seconds. When curves exist, the other drives the speed from one of animationCurves, which
 * Update ping-pongs along.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    HingeJoint2D hinge;
    public JointMotor2D mot;
    //An array of floats for possible rotation speeds.
    [SerializeField]
    private float[] RotSpeed;

    private bool useCurves = false;
    private int indexCurves = 0;
    private int dauCurves = 1;
    public List<AnimationCurve> animationCurves;
    private float timeCurves = 0;
    private int speedCurves = 0;

    private int typeSpin = 0;

    // Use this for initialization
    void Start()
    {
        hinge = GetComponent<HingeJoint2D>();
        Invoke("CreateSpin", 0.1f);
    }

    void Update()
    {
        if (useCurves == false) return;
        timeCurves += dauCurves * Time.deltaTime;
        // timeCurves bounces between the first and last key times, and when dauCurves flips, the
        // motor speed flips sign too.
        if (timeCurves >= animationCurves[indexCurves].keys[animationCurves[indexCurves].keys.Length - 1].time) dauCurves = -1;
        else if (timeCurves <= animationCurves[indexCurves].keys[0].time) dauCurves = 1;

        mot = hinge.motor;
        mot.motorSpeed = animationCurves[indexCurves].Evaluate(timeCurves) * speedCurves * dauCurves;
        hinge.motor = mot;
    }

    void CreateSpin()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetChild(0).GetComponent<Joint2D>().connectedBody = GetComponent<Rigidbody2D>();
        }
        typeSpin = 0;
        if (animationCurves != null && animationCurves.Count > 0)
        {
            int checknum = 2;
            if (PlayerPrefs.GetInt("LevCount") >= 50) checknum = 3;
            // Integer Random.Range excludes its maximum, so the random mode has odds of 1 in 2, or
            // 1 in 3 from level 50.
            typeSpin = Random.Range(0, checknum);
        }
        if (typeSpin == 0)
        {
            useCurves = false;
            RanAng();
        }
        else
        {
            useCurves = true;
            timeCurves = 0;
            speedCurves = Random.Range(300, 500);
            indexCurves = Random.Range(0, animationCurves.Count);
        }
    }

    void Invokes()
    {
        float RandomSecBet = Random.Range(2.2f, 7.2f);
        Invoke("RanAng", RandomSecBet);

    }

    void RanAng()
    {
        mot = hinge.motor;
        mot.motorSpeed = Random.Range(300, -300);
        // Speeds within ±100 are replaced by an entry of RotSpeed, which must then be non-empty.
        if ((mot.motorSpeed > 100) || (mot.motorSpeed < -100))
        {
            hinge.motor = mot;
        }
        else
        {
            mot.motorSpeed = RotSpeed[Random.Range(0, RotSpeed.Length)];
            hinge.motor = mot;
        }
        // RanAng reschedules itself through Invokes after 2.2–7.2 s, so the random mode keeps
        // changing speed.
        Invokes();
    }
}
