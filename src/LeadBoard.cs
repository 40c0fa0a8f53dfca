/*
 * Shows an online leaderboard panel and lets the player edit the name and avatar shown in it.
 * CallStart first fills the player's own row from PlayerPrefs, shows the loading circle and posts
 * the score through Modules.PostScore. When that post reports success, CallBack starts five
 * concurrent form requests: one for this device's own rank and four for score bands A to D. Each
 * band reply is newline-separated rows of semicolon-separated fields. Each band rebuilds its list
 * from a template row, and rows without a preset avatar start a download that writes back by row
 * index. Saving an edit writes PlayerPrefs and runs CallStart again, which refetches everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeadBoard : MonoBehaviour
{
    /// <summary>
    /// Turned on by CallStart and turned off only by GetScoreD, so it stays visible while the post
    /// or the tier D request is still pending.
    /// </summary>
    public GameObject loadingCicle;
    /// <summary>
    /// Hidden by CallStart and shown again only by GetScoreD, whether or not that tier's reply held
    /// rows.
    /// </summary>
    public GameObject listScoreParent;
    /// <summary>
    /// Each tier container keeps its row template at child 1. Rows after the first are clones
    /// appended from index 2 on, and these are destroyed at the next successful refresh of that
    /// tier. Child 0 is never touched here.
    /// </summary>
    public GameObject listScoreA;
    public GameObject listScoreB;
    public GameObject listScoreC;
    public GameObject listScoreD;
    /// <summary>
    /// Save and Exit are visible only in edit mode, between ButtonEditClick and either
    /// ButtonSaveClick or ButtonExitClick.
    /// </summary>
    public GameObject butSave;
    public GameObject butExit;
    /// <summary>
    /// While editing, the input replaces the myName label in the same row.
    /// </summary>
    public InputField myInput;
    public Text myIndex;
    public Text myName;
    public Text myScore;
    public Image myBadge;
    public Image myAvatar;
    /// <summary>
    /// Frame around the own avatar. Its Image and its children 1 and 2 get the same rank styling as
    /// a list row, set in GetMyScore.
    /// </summary>
    public GameObject containMyAvatar;
    /// <summary>
    /// Lookup table for weapon icons. Each child is named after a weapon, and that child's first
    /// child carries the Image whose sprite is copied.
    /// </summary>
    public GameObject containWeapon;
    /// <summary>
    /// Must carry a GetInforTop1 component. Tier A's row 0 writes its name and avatar there.
    /// </summary>
    public GameObject avatarTop;
    /// <summary>
    /// Assigned in CallStart and read by every coroutine and by ButtonEditClick, so CallStart must
    /// run before any of them.
    /// </summary>
    private GameManager gm;
    
    public GameObject selectAvatar;
    
    /// <summary>
    /// Holds one slot per displayed row, with null until that row's avatar download lands. Each
    /// refresh replaces the list object instead of clearing it, so a download started for an older
    /// list sees a different reference and drops its texture.
    /// </summary>
    List<Texture2D> listAvatarPlayerA = new List<Texture2D>();
    List<Texture2D> listAvatarPlayerB = new List<Texture2D>();
    List<Texture2D> listAvatarPlayerC = new List<Texture2D>();
    List<Texture2D> listAvatarPlayerD = new List<Texture2D>();

    /// <summary>
    /// Makes each button act once per mode switch: Edit only when false, and Save or Exit only when
    /// true.
    /// </summary>
    bool editing = false;

    /// <summary>
    /// Resets the panel to local data first. The own row shows "?" as the index, the saved name (or
    /// "NoName") and LevCount (default 1) as the score until GetMyScore overwrites them with the
    /// server reply.
    /// </summary>
    public void CallStart()
    {
        butSave.SetActive(false);
        butExit.SetActive(false);
        myInput.gameObject.SetActive(false);
        myName.gameObject.SetActive(true);
        myIndex.text = "?";
        myName.text = PlayerPrefs.GetString("yourName", "NoName");
        myScore.text = PlayerPrefs.GetInt("LevCount", 1).ToString();
        myBadge.sprite = Modules.listLevelBadge[Modules.oldIndexBadge].badge;
        gm = FindObjectOfType<GameManager>();
        // IndexAvatar is stored 1-based, so the default 1 picks element 0 and a stored 3 picks
        // element 2.
        myAvatar.sprite = gm.listAvatarChoose[PlayerPrefs.GetInt("IndexAvatar", 1) - 1];
        gm.mineRankBar.GetComponent<MineRankController>().myAvatar.sprite = myAvatar.sprite;
        // The rank bar shows "???" until GetMyScore supplies a rank.
        gm.mineRankBar.GetComponent<MineRankController>().myRank.text = "???";

        loadingCicle.SetActive(true);
        listScoreParent.SetActive(false);

        // Clearing editing and hiding the picker here means a save, which calls CallStart again,
        // leaves the panel out of edit mode.
        editing = false;
        selectAvatar.SetActive(false);

        if(PlayerPrefs.GetInt("UseMyImage", 0) == 1)
        {
            // The upload runs as its own coroutine next to PostScore. No order between the two is
            // enforced here.
            if(Modules.imageAvatar != null) StartCoroutine(Modules.UpAvatar(Modules.imageAvatar));
        }

        // The leaderboard requests start only from CallBack, after PostScore reports.
        StartCoroutine(Modules.PostScore(CallBack));
    }

    /// <summary>
    /// On a false result nothing more runs, so the loading circle stays on and the list stays
    /// hidden until CallStart is called again.
    /// </summary>
    void CallBack(bool result)
    {
        if(result)
        {
            // All five requests run at the same time and can finish in any order. Only tier A
            // writes the top-1 banner, avatarTop.
            StartCoroutine(GetMyScore());
            StartCoroutine(GetScoreD());
            StartCoroutine(GetScoreC());
            StartCoroutine(GetScoreB());
            StartCoroutine(GetScoreA());
        }
    }

    /// <summary>
    /// Searches only the direct children of containWeapon and takes the first one whose name
    /// matches exactly. With no match it returns null, and the row's weapon Image is left with no
    /// sprite.
    /// </summary>
    Sprite GetWeaponFollowName(string nameWeapon)
    {
        Sprite finalWeapon = null;
        foreach (Transform child in containWeapon.transform)
        {
            if(child.name == nameWeapon)
            {
                finalWeapon = child.GetChild(0).GetComponent<Image>().sprite;
                break;
            }
        }
        return finalWeapon;
    }

    /// <summary>
    /// Tier A sends only minScore 1000 with no maxScore, while the other tiers send both bounds.
    /// Each reply line reads field 1 as name, 2 as score, 3 as weapon name, 4 as avatar index and 5
    /// as the id used in the avatar URL. Field 0 is not read.
    /// </summary>
    IEnumerator GetScoreA()
    {
        WWWForm form = new WWWForm();
        form.AddField("limit", Modules.maxScoreGet);
        form.AddField("minScore", 1000);

        WWW _resuilt = new WWW(Modules.linkGetScores, form);

        // runTime counts polling steps rather than real time. After about maxTime / requestTime
        // waits the loop stops, and a request still pending then is not waited for: its text
        // reads empty.
        float runTime = 0;

        while (!_resuilt.isDone && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }
        if (_resuilt.isDone) yield return _resuilt;
        // The template is hidden before the reply is checked, so a "null" or empty reply leaves
        // the template row hidden. Clones from an earlier refresh are not destroyed on that path.
        listScoreA.transform.GetChild(1).gameObject.SetActive(false);
        if (_resuilt.text.ToString() != "null" && _resuilt.text.ToString() != "")
        {
            // Replacing the list, rather than clearing it, is what lets LoadAvatarPlayerA discard
            // results from an earlier refresh through its reference check.
            listAvatarPlayerA = new List<Texture2D>();

            // TrimEnd drops the trailing line breaks so the last one does not produce an empty
            // row: "r1\nr2\n" splits into two lines, not three.
            string[] dataLine = _resuilt.text.TrimEnd('\n').Split('\n');
            // Unity's Destroy takes effect at the end of the frame, so childCount and the child
            // indices stay fixed during this loop. Every child from index 2 upward is removed, and
            // the template at index 1 survives for reuse.
            for (int i = 2; i < listScoreA.transform.childCount; i++) Destroy(listScoreA.transform.GetChild(i).gameObject);
            listScoreA.transform.GetChild(1).gameObject.SetActive(true);
            for (int i = 0; i < dataLine.Length; i++)
            {
                GameObject lineData = listScoreA.transform.GetChild(1).gameObject;
                // Row 0 is written into the template itself. Each later row clones the template
                // after row 0 has filled it, so a clone starts out showing row 0's data. Every
                // field below is then overwritten, except the portrait of a row whose picture is
                // downloaded: it keeps the copied sprite until its download lands.
                if (i > 0) lineData = Instantiate(listScoreA.transform.GetChild(1).gameObject, listScoreA.transform);

                // The row layout must have children named Avatar (holding BGIndex), Name, Score,
                // Badge and Weapon. Find returns null for a missing name, and the first use of it
                // would then throw.
                Transform tranContainIndex = lineData.transform.Find("Avatar");
                Transform tranIndex = tranContainIndex.Find("BGIndex");
                Transform tranName = lineData.transform.Find("Name");
                Transform tranScore = lineData.transform.Find("Score");
                Transform tranBadge = lineData.transform.Find("Badge");
                Transform tranWeapon = lineData.transform.Find("Weapon");
                
                // A line with fewer than six fields throws IndexOutOfRangeException when its
                // avatar id is read as field 5, and only rows whose avatar index is 0 or less read
                // that field.
                string[] dataFinal = dataLine[i].Split(';');

                // Ranks count the lines in the order the server sent them, starting again at 1 in
                // each tier.
                int myId = i + 1;
                // Ranks 1 to 4 get their own background sprite. Child 1 of the frame shows only at
                // rank 1 and child 2 only at rank 5 and above, so rank 7 gets bgOther with child 2
                // on.
                if(myId == 1)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop1;
                    tranContainIndex.GetChild(1).gameObject.SetActive(true);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if(myId == 2)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop2;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if(myId == 3)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop3;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if(myId == 4)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop4;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgOther;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(true);
                }
                tranIndex.GetChild(0).GetComponent<Text>().text = myId.ToString();

                tranName.GetComponent<Text>().text = dataFinal[1];
                // Only tier A, the top scores, writes its first entry to the banner avatarTop.
                if(i == 0) avatarTop.GetComponent<GetInforTop1>().nameTop.text = dataFinal[1];

                tranScore.GetComponent<Text>().text = dataFinal[2];
                // The score field must parse as an int. Otherwise int.Parse throws
                // FormatException, which ends the coroutine with the rest of the rows unbuilt and
                // the reply not disposed.
                tranBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(dataFinal[2]));
                tranWeapon.GetComponent<Image>().sprite = GetWeaponFollowName(dataFinal[3]);
                // A positive index is a 1-based preset avatar, so 2 selects listAvatarChoose[1].
                // Zero or less means the avatar must be downloaded.
                int indexAvatar = int.Parse(dataFinal[4]);

                // The null placeholder keeps the list the same length as the rows built so far, so
                // the download for row i can assign slot i.
                listAvatarPlayerA.Add(null);

                if (indexAvatar > 0)
                {
                    tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
                    // For a preset avatar the banner is set right away; for a downloaded one
                    // LoadAvatarPlayerA sets it when row 0's image arrives.
                    if (i == 0) avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = gm.listAvatarChoose[indexAvatar - 1];
                }
                else
                {
                    // The download URL is linkGetAvatar followed by field 5 and ".jpg". The row
                    // index and that row's portrait Image are passed so the coroutine can write
                    // back.
                    StartCoroutine(LoadAvatarPlayerA(Modules.linkGetAvatar + dataFinal[5] + ".jpg", i, tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>()));
                }
            }
        }
        else
        {
            //Nothing
        }
        _resuilt.Dispose();
    }

    /// <summary>
    /// Tier B asks for scores with minScore 500 and maxScore 1000 and builds rows like GetScoreA,
    /// except that nothing is written to the banner.
    /// </summary>
    IEnumerator GetScoreB()
    {
        WWWForm form = new WWWForm();
        form.AddField("limit", Modules.maxScoreGet);
        form.AddField("minScore", 500);
        form.AddField("maxScore", 1000);

        WWW _resuilt = new WWW(Modules.linkGetScores, form);

        float runTime = 0;

        while (!_resuilt.isDone && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }
        if (_resuilt.isDone) yield return _resuilt;
        listScoreB.transform.GetChild(1).gameObject.SetActive(false);
        if (_resuilt.text.ToString() != "null" && _resuilt.text.ToString() != "")
        {
            // A new list object lets LoadAvatarPlayerB drop downloads belonging to an earlier
            // refresh.
            listAvatarPlayerB = new List<Texture2D>();

            string[] dataLine = _resuilt.text.TrimEnd('\n').Split('\n');
            for (int i = 2; i < listScoreB.transform.childCount; i++) Destroy(listScoreB.transform.GetChild(i).gameObject);
            listScoreB.transform.GetChild(1).gameObject.SetActive(true);
            for (int i = 0; i < dataLine.Length; i++)
            {
                GameObject lineData = listScoreB.transform.GetChild(1).gameObject;
                if (i > 0) lineData = Instantiate(listScoreB.transform.GetChild(1).gameObject, listScoreB.transform);

                Transform tranContainIndex = lineData.transform.Find("Avatar");
                Transform tranIndex = tranContainIndex.Find("BGIndex");
                Transform tranName = lineData.transform.Find("Name");
                Transform tranScore = lineData.transform.Find("Score");
                Transform tranBadge = lineData.transform.Find("Badge");
                Transform tranWeapon = lineData.transform.Find("Weapon");

                string[] dataFinal = dataLine[i].Split(';');

                

                int myId = i + 1;
                if (myId == 1)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop1;
                    tranContainIndex.GetChild(1).gameObject.SetActive(true);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 2)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop2;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 3)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop3;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 4)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop4;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgOther;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(true);
                }
                tranIndex.GetChild(0).GetComponent<Text>().text = myId.ToString();

                tranName.GetComponent<Text>().text = dataFinal[1];

                tranScore.GetComponent<Text>().text = dataFinal[2];
                tranBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(dataFinal[2]));
                tranWeapon.GetComponent<Image>().sprite = GetWeaponFollowName(dataFinal[3]);
                int indexAvatar = int.Parse(dataFinal[4]);

                listAvatarPlayerB.Add(null);

                if (indexAvatar > 0)
                {
                    tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
                }
                else
                {
                    StartCoroutine(LoadAvatarPlayerB(Modules.linkGetAvatar + dataFinal[5] + ".jpg", i, tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>()));
                }
            }
        }
        else
        {
            //Nothing

        }
        _resuilt.Dispose();
    }

    /// <summary>
    /// Tier C asks for scores with minScore 100 and maxScore 500 and builds rows like GetScoreA,
    /// without touching the banner.
    /// </summary>
    IEnumerator GetScoreC()
    {
        WWWForm form = new WWWForm();
        form.AddField("limit", Modules.maxScoreGet);
        form.AddField("minScore", 100);
        form.AddField("maxScore", 500);

        WWW _resuilt = new WWW(Modules.linkGetScores, form);

        float runTime = 0;

        while (!_resuilt.isDone && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }
        if (_resuilt.isDone) yield return _resuilt;
        listScoreC.transform.GetChild(1).gameObject.SetActive(false);
        if (_resuilt.text.ToString() != "null" && _resuilt.text.ToString() != "")
        {
            // A new list object lets LoadAvatarPlayerC drop downloads belonging to an earlier
            // refresh.
            listAvatarPlayerC = new List<Texture2D>();

            string[] dataLine = _resuilt.text.TrimEnd('\n').Split('\n');
            for (int i = 2; i < listScoreC.transform.childCount; i++) Destroy(listScoreC.transform.GetChild(i).gameObject);
            listScoreC.transform.GetChild(1).gameObject.SetActive(true);
            for (int i = 0; i < dataLine.Length; i++)
            {
                GameObject lineData = listScoreC.transform.GetChild(1).gameObject;
                if (i > 0) lineData = Instantiate(listScoreC.transform.GetChild(1).gameObject, listScoreC.transform);

                Transform tranContainIndex = lineData.transform.Find("Avatar");
                Transform tranIndex = tranContainIndex.Find("BGIndex");
                Transform tranName = lineData.transform.Find("Name");
                Transform tranScore = lineData.transform.Find("Score");
                Transform tranBadge = lineData.transform.Find("Badge");
                Transform tranWeapon = lineData.transform.Find("Weapon");

                string[] dataFinal = dataLine[i].Split(';');

                int myId = i + 1;
                if (myId == 1)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop1;
                    tranContainIndex.GetChild(1).gameObject.SetActive(true);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 2)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop2;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 3)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop3;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 4)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop4;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgOther;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(true);
                }
                tranIndex.GetChild(0).GetComponent<Text>().text = myId.ToString();

                tranName.GetComponent<Text>().text = dataFinal[1];

                tranScore.GetComponent<Text>().text = dataFinal[2];
                tranBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(dataFinal[2]));
                tranWeapon.GetComponent<Image>().sprite = GetWeaponFollowName(dataFinal[3]);
                int indexAvatar = int.Parse(dataFinal[4]);

                listAvatarPlayerC.Add(null);

                if (indexAvatar > 0)
                {
                    tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
                }
                else
                {
                    StartCoroutine(LoadAvatarPlayerC(Modules.linkGetAvatar + dataFinal[5] + ".jpg", i, tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>()));
                }
            }
        }
        else
        {
            //Nothing

        }
        _resuilt.Dispose();
    }

    /// <summary>
    /// Tier D asks for scores between 0 and 100. It is the only tier that controls the loading
    /// circle and the list parent: once its reply is in, whatever it held, the spinner hides and
    /// the list shows.
    /// </summary>
    IEnumerator GetScoreD()
    {
        WWWForm form = new WWWForm();
        form.AddField("limit", Modules.maxScoreGet);
        form.AddField("minScore", 0);
        form.AddField("maxScore", 100);

        WWW _resuilt = new WWW(Modules.linkGetScores, form);

        float runTime = 0;

        while (!_resuilt.isDone && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }
        if (_resuilt.isDone) yield return _resuilt;
        listScoreD.transform.GetChild(1).gameObject.SetActive(false);
        if (_resuilt.text.ToString() != "null" && _resuilt.text.ToString() != "")
        {
            // A new list object lets LoadAvatarPlayerD drop downloads belonging to an earlier
            // refresh.
            listAvatarPlayerD = new List<Texture2D>();
            // The list is revealed as soon as tier D's reply is in, even if other tiers are still
            // loading.
            listScoreParent.SetActive(true);
            string[] dataLine = _resuilt.text.TrimEnd('\n').Split('\n');
            for (int i = 2; i < listScoreD.transform.childCount; i++) Destroy(listScoreD.transform.GetChild(i).gameObject);
            listScoreD.transform.GetChild(1).gameObject.SetActive(true);
            for (int i = 0; i < dataLine.Length; i++)
            {
                GameObject lineData = listScoreD.transform.GetChild(1).gameObject;
                if (i > 0) lineData = Instantiate(listScoreD.transform.GetChild(1).gameObject, listScoreD.transform);

                Transform tranContainIndex = lineData.transform.Find("Avatar");
                Transform tranIndex = tranContainIndex.Find("BGIndex");
                Transform tranName = lineData.transform.Find("Name");
                Transform tranScore = lineData.transform.Find("Score");
                Transform tranBadge = lineData.transform.Find("Badge");
                Transform tranWeapon = lineData.transform.Find("Weapon");

                string[] dataFinal = dataLine[i].Split(';');
                
                int myId = i + 1;
                if (myId == 1)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop1;
                    tranContainIndex.GetChild(1).gameObject.SetActive(true);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 2)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop2;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 3)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop3;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else if (myId == 4)
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgTop4;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(false);
                }
                else
                {
                    tranContainIndex.GetComponent<Image>().sprite = gm.bgOther;
                    tranContainIndex.GetChild(1).gameObject.SetActive(false);
                    tranContainIndex.GetChild(2).gameObject.SetActive(true);
                }
                tranIndex.GetChild(0).GetComponent<Text>().text = myId.ToString();

                tranName.GetComponent<Text>().text = dataFinal[1];

                tranScore.GetComponent<Text>().text = dataFinal[2];
                tranBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(dataFinal[2]));
                tranWeapon.GetComponent<Image>().sprite = GetWeaponFollowName(dataFinal[3]);
                int indexAvatar = int.Parse(dataFinal[4]);

                listAvatarPlayerD.Add(null);

                if (indexAvatar > 0)
                {
                    tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
                }
                else
                {
                    StartCoroutine(LoadAvatarPlayerD(Modules.linkGetAvatar + dataFinal[5] + ".jpg", i, tranContainIndex.GetChild(0).GetChild(0).GetComponent<Image>()));
                }
            }

            // On this path the spinner goes off only after every tier D row is built, including
            // the avatar downloads being started.
            loadingCicle.SetActive(false);
        }
        else
        {
            // With no tier D data the list still shows, since tiers A..C and the own row may hold
            // rows.
            loadingCicle.SetActive(false);
            listScoreParent.SetActive(true);
        }
        _resuilt.Dispose();
    }

    /// <summary>
    /// Identifies the player by SystemInfo.deviceUniqueIdentifier and reads only the first reply
    /// line. Field 1 is the name, 2 the score, 3 the rank and 4 the avatar index. This order
    /// differs from the tier rows, where field 3 is the weapon.
    /// </summary>
    IEnumerator GetMyScore()
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;
        WWWForm form = new WWWForm();
        form.AddField("idDevice", idDevice);

        WWW _resuilt = new WWW(Modules.linkGetMyScore, form);

        float runTime = 0;

        while (!_resuilt.isDone && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }
        if (_resuilt.isDone) yield return _resuilt;
        
        if (_resuilt.text.ToString() != "null" && _resuilt.text.ToString() != "")
        {
            string[] dataLine = _resuilt.text.TrimEnd('\n').Split('\n');
            
            string[] dataFinal = dataLine[0].Split(';');

            // A rank that does not parse throws FormatException here, leaving the own row with the
            // values CallStart set.
            int myId = int.Parse(dataFinal[3]);
            myIndex.text = myId.ToString();
            if (myId == 1)
            {
                containMyAvatar.GetComponent<Image>().sprite = gm.bgTop1;
                containMyAvatar.transform.GetChild(1).gameObject.SetActive(true);
                containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (myId == 2)
            {
                containMyAvatar.GetComponent<Image>().sprite = gm.bgTop2;
                containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
                containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (myId == 3)
            {
                containMyAvatar.GetComponent<Image>().sprite = gm.bgTop3;
                containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
                containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (myId == 4)
            {
                containMyAvatar.GetComponent<Image>().sprite = gm.bgTop4;
                containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
                containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                containMyAvatar.GetComponent<Image>().sprite = gm.bgOther;
                containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
                containMyAvatar.transform.GetChild(2).gameObject.SetActive(true);
                // The own row can only show three digits, so ranks over 999 show "?". The rank bar
                // still gets the number below unless it exceeds 99999. For example, rank 1500
                // shows "?" in the row and "1500" in the bar.
                if(myId >999) myIndex.text = "?";
            }
            gm.mineRankBar.GetComponent<MineRankController>().myRank.text = myId.ToString();
            if(myId > 99999) gm.mineRankBar.GetComponent<MineRankController>().myRank.text = "???";

            myName.text = dataFinal[1];
            myScore.text = dataFinal[2];
            myBadge.sprite = Modules.GetBadgeForLevel(int.Parse(dataFinal[2]));
            int indexAvatar = int.Parse(dataFinal[4]);

            // A positive 1-based index selects a preset avatar, which is copied to the rank bar as
            // well so both match.
            if(indexAvatar > 0)
            {
                myAvatar.sprite = gm.listAvatarChoose[indexAvatar - 1];
                gm.mineRankBar.GetComponent<MineRankController>().myAvatar.sprite = myAvatar.sprite;
            } 
            else
            {
                // The own downloaded avatar is addressed by this device's identifier, in the same
                // URL form the rows use.
                StartCoroutine(LoadMyAvatar(Modules.linkGetAvatar + idDevice + ".jpg"));
            }
        }
        else
        {
            //Nothing
        }
        _resuilt.Dispose();
    }

    /// <summary>
    /// Polls every 0.1 s until the request finishes or reports an error, with no time limit, unlike
    /// the score requests.
    /// </summary>
    IEnumerator LoadMyAvatar(string url)
    {
        WWW www = new WWW(url); //linkget + idDevice path
        while (!www.isDone && string.IsNullOrEmpty(www.error)) yield return new WaitForSeconds(0.1f);
        // Sprite.Create takes the rect in pixels from the texture's bottom-left corner. Capping
        // both sides at 128 therefore keeps only that corner of a larger image: a 256x256 download
        // shows its lower-left 128x128 quarter, and a 100x300 one shows 100x128.
        if ((string.IsNullOrEmpty(www.error)) && (url != "Null") && (www.texture is Texture2D texture))
        {
            int width = texture.width;
            int height = texture.height;
            if(width > 128) width = 128;
            if(height > 128) height = 128;
            // The pivot (0, 0) sets the sprite's origin to its bottom-left corner.
            myAvatar.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, width, height), new Vector2(0.0f, 0.0f));
            gm.mineRankBar.GetComponent<MineRankController>().myAvatar.sprite = myAvatar.sprite;
        }
        www.Dispose();
    }

    /// <summary>
    /// Fills one row's avatar after download. index is the row number, matching the placeholder
    /// added while building the row. An image whose rows a later refresh has rebuilt, in a new
    /// list, is dropped; the avatar null check covers the row Image having been destroyed.
    /// </summary>
    IEnumerator LoadAvatarPlayerA(string url, int index, Image avatar)
    {
        List<Texture2D> listLoading = listAvatarPlayerA;
        WWW www = new WWW(url);
        while (!www.isDone && string.IsNullOrEmpty(www.error)) yield return new WaitForSeconds(0.1f);
        if ((string.IsNullOrEmpty(www.error)) && (url != "Null") && (listLoading == listAvatarPlayerA) && (www.texture is Texture2D texture) && (avatar != null))
        {
            // The texture is kept in the tier list at the row index, which the list still holds.
            listAvatarPlayerA[index] = texture;
            // Width and height are read from the stored texture and capped at 128 as in
            // LoadMyAvatar, so a 200x100 image yields a 128x100 sprite.
            int width = listAvatarPlayerA[index].width;
            int height = listAvatarPlayerA[index].height;
            if (width > 128) width = 128;
            if (height > 128) height = 128;
            avatar.sprite = Sprite.Create(listAvatarPlayerA[index], new Rect(0, 0, width, height), new Vector2(0.0f, 0.0f));
            // Row 0 also feeds the top banner.
            if (index == 0) avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = avatar.sprite;
        }
        www.Dispose();
    }

    /// <summary>
    /// Same as LoadAvatarPlayerA, for tier B rows, which leave the banner alone.
    /// </summary>
    IEnumerator LoadAvatarPlayerB(string url, int index, Image avatar)
    {
        List<Texture2D> listLoading = listAvatarPlayerB;
        WWW www = new WWW(url);
        while (!www.isDone && string.IsNullOrEmpty(www.error)) yield return new WaitForSeconds(0.1f);
        if ((string.IsNullOrEmpty(www.error)) && (url != "Null") && (listLoading == listAvatarPlayerB) && (www.texture is Texture2D texture) && (avatar != null))
        {
            // The slot exists because GetScoreB added a null for this index while building the
            // row, and the reference check above confirms it is still the same list.
            listAvatarPlayerB[index] = texture;
            int width = listAvatarPlayerB[index].width;
            int height = listAvatarPlayerB[index].height;
            if (width > 128) width = 128;
            if (height > 128) height = 128;
            avatar.sprite = Sprite.Create(listAvatarPlayerB[index], new Rect(0, 0, width, height), new Vector2(0.0f, 0.0f));
        }
        www.Dispose();
    }

    /// <summary>
    /// Same as LoadAvatarPlayerA, for tier C rows, which leave the banner alone.
    /// </summary>
    IEnumerator LoadAvatarPlayerC(string url, int index, Image avatar)
    {
        List<Texture2D> listLoading = listAvatarPlayerC;
        WWW www = new WWW(url);
        while (!www.isDone && string.IsNullOrEmpty(www.error)) yield return new WaitForSeconds(0.1f);
        if ((string.IsNullOrEmpty(www.error)) && (url != "Null") && (listLoading == listAvatarPlayerC) && (www.texture is Texture2D texture) && (avatar != null))
        {
            // The slot exists because GetScoreC added a null for this index while building the
            // row, and the reference check above confirms it is still the same list.
            listAvatarPlayerC[index] = texture;
            int width = listAvatarPlayerC[index].width;
            int height = listAvatarPlayerC[index].height;
            if (width > 128) width = 128;
            if (height > 128) height = 128;
            avatar.sprite = Sprite.Create(listAvatarPlayerC[index], new Rect(0, 0, width, height), new Vector2(0.0f, 0.0f));
        }
        www.Dispose();
    }

    /// <summary>
    /// Same as LoadAvatarPlayerA, for tier D rows, which leave the banner alone.
    /// </summary>
    IEnumerator LoadAvatarPlayerD(string url, int index, Image avatar)
    {
        List<Texture2D> listLoading = listAvatarPlayerD;
        WWW www = new WWW(url);
        while (!www.isDone && string.IsNullOrEmpty(www.error)) yield return new WaitForSeconds(0.1f);
        if ((string.IsNullOrEmpty(www.error)) && (url != "Null") && (listLoading == listAvatarPlayerD) && (www.texture is Texture2D texture) && (avatar != null))
        {
            // The slot exists because GetScoreD added a null for this index while building the
            // row, and the reference check above confirms it is still the same list.
            listAvatarPlayerD[index] = texture;
            int width = listAvatarPlayerD[index].width;
            int height = listAvatarPlayerD[index].height;
            if (width > 128) width = 128;
            if (height > 128) height = 128;
            avatar.sprite = Sprite.Create(listAvatarPlayerD[index], new Rect(0, 0, width, height), new Vector2(0.0f, 0.0f));
        }
        www.Dispose();
    }

    /// <summary>
    /// Enters edit mode. It opens the avatar picker, highlights the current choice, and swaps the
    /// name label for a prefilled input.
    /// </summary>
    public void ButtonEditClick()
    {
        if (editing) return;
        editing = true;
        //Editing your name
        selectAvatar.SetActive(true);
        selectAvatar.GetComponent<Animator>().Play("ContainInfoShow");
        
        // In each picker entry, child 0 is turned on only where its AvatarChoose index equals
        // Modules.indexAvatar, and off everywhere else. Each entry must carry an AvatarChoose
        // component.
        foreach (Transform child in gm.containAvatar.transform)
        {
            if(child.GetComponent<AvatarChoose>().indexAvatar == Modules.indexAvatar)
                child.GetChild(0).gameObject.SetActive(true);
            else
                child.GetChild(0).gameObject.SetActive(false);
        }
        
        myInput.gameObject.SetActive(true);
        // The input starts from the displayed name, which may already be the server's name from
        // GetMyScore rather than the saved one.
        myInput.text = myName.text;
        myName.gameObject.SetActive(false);
        butSave.SetActive(true);
        butExit.SetActive(true);
    }

    /// <summary>
    /// Commits the edit. It writes the name, the preset index and the custom-image flag, then runs
    /// CallStart so the score is posted again and every list is refetched.
    /// </summary>
    public void ButtonSaveClick()
    {
        if(!editing) return;
        editing = false;
        selectAvatar.GetComponent<Animator>().Play("ContainInfoHide");
        //Save to player prefs name
        if(myInput.text == "") myInput.text = myName.text;
        
        PlayerPrefs.SetString("yourName", myInput.text);

        // Modules.indexAvatar is stored as IndexAvatar, which CallStart reads back as 1-based.
        PlayerPrefs.SetInt("IndexAvatar", Modules.indexAvatar);

        // When UseMyImage is 1, the CallStart below uploads Modules.imageAvatar before posting.
        PlayerPrefs.SetInt("UseMyImage", Modules.useMyAvatar);

        PlayerPrefs.Save();
        // CallStart hides Save, Exit and the input again, so this method does not hide them
        // itself.
        CallStart();
    }

    /// <summary>
    /// Leaves edit mode without writing PlayerPrefs, and puts the saved avatar choice back in Modules.
    /// </summary>
    public void ButtonExitClick()
    {
        if(!editing) return;
        editing = false;
        selectAvatar.GetComponent<Animator>().Play("ContainInfoHide");
        // The picker writes to Modules as the player chooses, so the saved values are put back to
        // undo an unsaved choice.
        Modules.indexAvatar = PlayerPrefs.GetInt("IndexAvatar", 1);
        Modules.useMyAvatar = PlayerPrefs.GetInt("UseMyImage", 0);
        if(myInput.text == "") myInput.text = myName.text;
        // This hides the same controls that CallStart hides after a save, but without refetching,
        // so the panel keeps its current data.
        butSave.SetActive(false);
        butExit.SetActive(false);
        myInput.gameObject.SetActive(false);
        myName.gameObject.SetActive(true);
    }
}
