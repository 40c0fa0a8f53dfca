/*
 * Static hub shared by the gameplay scripts. Its fields hold scene objects, prefab lists and level
 * tables, which must be assigned before the methods using them run. Several methods read the saved
 * level count "LevCount" from PlayerPrefs to decide which fruits, bombs, cocktails and badges
 * apply. It also dispatches rewarded-video outcomes by typeReward and counts events for the wow
 * sound. It talks to the score server with WWW coroutines, and PostScore polls in requestTime
 * steps for at most maxTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Modules : MonoBehaviour
{
    public static GameObject FBController;
    public static Sprite myFBAvatar;

    /// <summary>
    /// Prefab lists indexed by RandomFruits; the unlock level for an index, if it has one, sits in
    /// listIndexFruits or listIndexBooms.
    /// </summary>
    public static List<GameObject> listFriuts;
    public static List<GameObject> listBooms;

    public static List<IndexLevelFruits> listIndexFruits;
    public static List<IndexLevelFruits> listIndexBooms;

    public static GameObject barCocktail;
    public static GameObject boxCocktail;
    public static GameObject boxShowVideo;
    public static List<LevelCocktail> listLevelCocktail;
    public static List<LevelBadge> listLevelBadge;

    /// <summary>
    /// Every cocktail sprite of the tiers reached so far, rebuilt by UpdateListCocktailNow.
    /// </summary>
    public static List<Sprite> listCocktailNow;

    public static GameObject effectExlosion;
    public static string myFBId = "";
    public static string myFBName = "";
    public static string myFBAvatarLink = "";

    public static int TotalFruit = 0;

    public static Texture2D imageAvatar;

    /// <summary>
    /// Speed multiplier: 1 normally, 3 while the XSpeedController bonus runs.
    /// </summary>
    public static int xSpeed = 1;

    public static int indexAvatar = 1;
    public static int useMyAvatar = 0;

    public static int timeChangeBG = 1;
    public static int countTimeChangeBG = 0;

    public static int timePlayWow = 8;
    private static int countPlayWow = 0;
    /// <summary>
    /// Counts non-reset calls and plays a random wow clip on every timePlayWow-th call; with 8, the
    /// eighth call plays and the count restarts. playWow must carry a RandomWowAudio.
    /// </summary>
    public static void CheckPlayWow(bool reset)
    {
        if (reset) countPlayWow = 0;
        else
        {
            countPlayWow++;
            if (countPlayWow >= timePlayWow)
            {
                countPlayWow = 0;
                playWow.GetComponent<RandomWowAudio>().CallPlay();
            }
        }
    }
    public static GameObject playWow;

    public static GameObject barXSpeed;

    public static void CheckShowXSpeed()
    {
        int levelCount = PlayerPrefs.GetInt("LevCount");
    }

    public static GameObject interPopupBox;
    /// <summary>
    /// Chooses what RewardVideo grants: 0 revives, 1 adds coins, 2 starts triple speed.
    /// </summary>
    public static int typeReward = 0;
    public static int timeReward = 0;
    public static void CheckShowInterAd()
    {
        countTimeInterAd++;
        // oldTime advances only when more than 60 s have passed since it was last set.
        if (Time.time - oldTime > 60)
        {
            oldTime = Time.time;
        }
    }

    public static int countLevel = 1;

    public static int firstCoinReward = 50;
    public static int nextCoinReward = 30;

    public static GameObject boxFailed;
    public static int countTimeAdAllow = 0;
    public static int countTimeRebornCoin = 0;
    public static int timeWatchAdAllow = 15;
    public static int timeInterAdShow = 1;
    public static int countTimeInterAd = 0;

    public static float oldTime = 0f;

    public static void CheckShowVideoAd()
    {
    }

    /// <summary>
    /// Revives after a failure: hides boxFailed, shows the knife sprite again and restarts the
    /// timer with at least 20% of its time.
    /// </summary>
    public static void RebornMe()
    {
        boxFailed.SetActive(false);
        FindObjectOfType<KnifeScript>().GetComponent<SpriteRenderer>().enabled = true;
        FindObjectOfType<GameManager>().barTimer.GetComponent<TimerController>().CallStart(0.2f);
    }

    public static void RewardVideo()
    {
        if (typeReward == 0)
        {
            RebornMe();
            countTimeAdAllow++;
        }
        else if (typeReward == 1)
        {
            int addCoin = 200;
            timeReward++;
            // 200 coins are added to the saved "Coins" total before CoinScript.cointest runs and
            // the video box closes.
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + addCoin);
            FindObjectOfType<CoinScript>().cointest();
            FindObjectOfType<GameManager>().boxShowVideo.SetActive(false);
        }
        else if (typeReward == 2)
        {
            barXSpeed.GetComponent<XSpeedController>().CallStart();
        }
    }

    /// <summary>
    /// When the saved level exactly equals an entry's unlock level, that entry's announcement box
    /// is shown. Only the first match in each list counts, and entries without a box are skipped.
    /// </summary>
    public static void CheckShowNewFruits()
    {
        int levelCount = PlayerPrefs.GetInt("LevCount");
        for (int i = 0; i < listIndexFruits.Count; i++)
        {
            if (levelCount == listIndexFruits[i].level)
            {
                if (listIndexFruits[i].boxShow != null) listIndexFruits[i].boxShow.gameObject.SetActive(true);
                break;
            }
        }

        for (int i = 0; i < listIndexBooms.Count; i++)
        {
            if (levelCount == listIndexBooms[i].level)
            {
                if (listIndexBooms[i].boxShow != null) listIndexBooms[i].boxShow.gameObject.SetActive(true);
                break;
            }
        }
    }

    private static float processCocktail = 0;
    private static bool endProcess = false;
    private static int oldIndexFinal = 0;
    private static bool firstTime = true;

    /// <summary>
    /// Every tier in listLevelCocktail whose level is at most the saved level adds its sprites, and
    /// the last such tier becomes the current one; with ascending levels that is the highest tier
    /// reached. The bar shows the next tier's first sprite and the progress between the two tier
    /// levels. Example: tiers at 1, 10 and 20 with level 15 give current tier 1 and fill (15 - 10)
    /// / (20 - 10) = 0.5. On the last tier both levels match, so endProcess is set and the bar is
    /// hidden.
    /// </summary>
    public static void UpdateListCocktailNow()
    {
        listCocktailNow = new List<Sprite>();
        int levelCount = PlayerPrefs.GetInt("LevCount");
        int indexClockTail = 0;
        for (int i = 0; i < listLevelCocktail.Count; i++)
        {
            if (levelCount >= listLevelCocktail[i].level)
            {
                for (int j = 0; j < listLevelCocktail[i].listCocktail.Count; j++) listCocktailNow.Add(listLevelCocktail[i].listCocktail[j]);
                indexClockTail = i;
            }
        }
        if (firstTime)
        {
            // The first call only records the tier, so boxCocktail appears only when a later call
            // finds a different tier.
            oldIndexFinal = indexClockTail;
            firstTime = false;
        }
        if (indexClockTail != oldIndexFinal)
        {
            oldIndexFinal = indexClockTail;
            // The popup shows the first sprite of the newly reached tier.
            boxCocktail.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = listLevelCocktail[indexClockTail].listCocktail[0];
            boxCocktail.SetActive(true);
        }
        cocktailNext = listLevelCocktail[indexClockTail].listCocktail[0];
        int oldLevel = listLevelCocktail[indexClockTail].level;
        int nextLevel = oldLevel;
        if (indexClockTail + 1 < listLevelCocktail.Count)
        {
            cocktailNext = listLevelCocktail[indexClockTail + 1].listCocktail[0];
            nextLevel = listLevelCocktail[indexClockTail + 1].level;
        }
        processCocktail = (float)(levelCount - oldLevel) / (float)(nextLevel - oldLevel);
        if (oldLevel == nextLevel) endProcess = true;
        if (barCocktail != null)
        {
            if (endProcess)
            {
                barCocktail.SetActive(false);
            }
            else
            {
                barCocktail.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = cocktailNext;
                barCocktail.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount = processCocktail;

                barCocktail.SetActive(true);
            }
        }
    }

    private static Sprite cocktailNext;

    public static int oldIndexBadge = 0;
    private static bool firstTimeBadge = true;

    public static GameObject myBadge;
    /// <summary>
    /// A badge tier counts only once the saved level is strictly above its level. With tiers at 0
    /// and 10, level 10 keeps tier 0 and level 11 moves to tier 1.
    /// </summary>
    public static void CheckNewBadge()
    {
        int levelCount = PlayerPrefs.GetInt("LevCount");
        int indexBadge = 0;
        for (int i = 0; i < listLevelBadge.Count; i++)
        {
            if (listLevelBadge[i].level < levelCount)
            {
                indexBadge = i;
            }
        }
        // As with the cocktails, the first call only records the tier; a later change shows
        // myBadge.
        if (firstTimeBadge)
        {
            oldIndexBadge = indexBadge;
            firstTimeBadge = false;
        }
        if (indexBadge != oldIndexBadge)
        {
            oldIndexBadge = indexBadge;
            myBadge.SetActive(true);
        }
    }

    /// <summary>
    /// Applies the same strict rule to any level and falls back to the first badge when no tier is
    /// below it; listLevelBadge must not be empty.
    /// </summary>
    public static Sprite GetBadgeForLevel(int level)
    {
        Sprite badge = listLevelBadge[0].badge;
        int indexBadge = 0;
        for (int i = 0; i < listLevelBadge.Count; i++)
        {
            if (listLevelBadge[i].level < level)
            {
                indexBadge = i;
            }
        }
        badge = listLevelBadge[indexBadge].badge;
        return badge;
    }

    /// <summary>
    /// Poll interval and timeout shared by PostScore and MineRankController.GetMyScore.
    /// </summary>
    public static float requestTime = 0.1f;
    public static float maxTime = 10f;
    public static int maxScoreGet = 30;

    /// <summary>
    /// Score server endpoints; linkGetAvatar is a folder prefix to which MineRankController appends
    /// the device id and ".jpg".
    /// </summary>
    public static string linkGetMyScore = "http://203.0.113.10/GameServer/ISlashFruits/GetMyScore.php";

    public static string linkGetScores = "http://203.0.113.10/GameServer/ISlashFruits/GetScore.php";
    public static string linkPostScore = "http://203.0.113.10/GameServer/ISlashFruits/PostScore.php";
    public static string linkPostAvatar = "http://203.0.113.10/GameServer/ISlashFruits/UpAvatar.php";
    public static string linkGetAvatar = "http://203.0.113.10/GameServer/ISlashFruits/avatars/";

    public static string linkOldWGL = "http://203.0.113.10/GameServer/";
    public static string linkNewWGL = "https://gameserver.example/";

    /// <summary>
    /// Posts this device's row: the saved name (default "NoName"), LevCount as the score, the
    /// selected knife and the avatar index, which is sent as 0 when UseMyImage is 1. CallBack
    /// receives true only when the reply body is exactly "Done". It is invoked after the request is
    /// disposed, including after a timeout.
    /// </summary>
    public static IEnumerator PostScore(System.Action<bool> CallBack)
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;
        print(idDevice);
        int indexAvatarNow = PlayerPrefs.GetInt("IndexAvatar", 1);
        if (PlayerPrefs.GetInt("UseMyImage", 0) == 1) indexAvatarNow = 0;
        WWWForm form = new WWWForm();
        form.AddField("idDevice", idDevice);
        form.AddField("name", PlayerPrefs.GetString("yourName", "NoName"));
        form.AddField("score", PlayerPrefs.GetInt("LevCount", 1));
        form.AddField("weapon", PlayerPrefs.GetInt("KnifeSel", 0));
        form.AddField("indexAvatar", indexAvatarNow);

        WWW _resuilt = new WWW(linkPostScore, form);
        float runTime = 0f;
        while (_resuilt.isDone == false && runTime < maxTime)
        {
            runTime += requestTime;
            yield return new WaitForSeconds(requestTime);
        }

        // After the bounded poll, a request still pending is not waited for: its text reads empty.
        if (_resuilt.isDone) yield return _resuilt;

        bool statusPost;

        if (_resuilt.text == "Done")
        {
            statusPost = true;
        }
        else
        {
            statusPost = false;
        }
        _resuilt.Dispose();

        CallBack(statusPost);
    }

    /// <summary>
    /// JPG-encodes the texture and uploads it under the device id, the same name MineRankController
    /// later downloads. It waits with no timeout and ignores the reply.
    /// </summary>
    public static IEnumerator UpAvatar(Texture2D tex)
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;

        byte[] bytes = tex.EncodeToJPG();

        WWWForm form = new WWWForm();
        form.AddBinaryData("fileUpload", bytes, idDevice + ".jpg");

        var www = new WWW(linkPostAvatar, form);
        while (!www.isDone) { yield return new WaitForSeconds(0.1f); }
        www.Dispose();
    }

    /// <summary>
    /// Returns true only when the local date falls in a fixed range of days in month 12.
    /// </summary>
    public static bool CheckChristmas()
    {
        bool result = false;
        System.DateTime realTime = System.DateTime.Now;
        if (realTime.Month == 12)
        {
            if (realTime.Day >= 22 && realTime.Day <= 27) result = true;
        }
        return result;
    }

    public static string knifeName = "0";
    public static int knifeCost = 0;

    public static string keyRemoveAd = "RemoveAd";
    public static string keySpecial = "SpecialPack";
}
