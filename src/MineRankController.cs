/*
 * Shows the player's own leaderboard rank and avatar. CallReload first posts the current score
 * through Modules.PostScore, and GetMyScore requests this device's row only when the server
 * answers with success; until then the rank reads "???". With reloadAvatar set, the avatar is
 * first taken from the local avatar choice. The server's record may then replace it, either with a
 * built-in sprite or with an image downloaded by LoadMyAvatar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MineRankController : MonoBehaviour
{
    public Image myAvatar;
    public Text myRank;

    /// <summary>
    /// Kept between CallReload and the later GetMyScore, so the avatar is only touched when it was
    /// requested.
    /// </summary>
    private bool reloadIcon = false;
    // Start is called before the first frame update
    void Start()
    {
        CallReload(true);
    }

    public void CallReload(bool reloadAvatar = false)
    {
        reloadIcon = reloadAvatar;
        myRank.text = "???";
        if (reloadIcon)
        {
            GameManager gm = FindObjectOfType<GameManager>();
            // IndexAvatar is 1-based and defaults to 1, hence the -1 when indexing
            // listAvatarChoose.
            myAvatar.sprite = gm.listAvatarChoose[PlayerPrefs.GetInt("IndexAvatar", 1) - 1];
        }
        StartCoroutine(Modules.PostScore(CallBack));
    }

    private void CallBack(bool result)
    {
        if (result)
        {
            StartCoroutine(GetMyScore());
        }
    }

    IEnumerator GetMyScore()
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("idDevice", idDevice);

        WWW _resuilt = new WWW(Modules.linkGetMyScore, form);
        float runTime = 0f;
        // Polls every requestTime seconds for up to maxTime; with 0.1 and 10 that is at most about
        // 100 checks. A reply still pending then reads empty.
        while (_resuilt.isDone == false && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }

        if (_resuilt.isDone) yield return _resuilt;

        if (_resuilt.text != "null" && _resuilt.text != "")
        {
            // Only the first line counts; its semicolon-separated fields hold the rank at position
            // 3 and the avatar index at position 4.
            string[] dataLine = _resuilt.text.TrimEnd('\n').Split('\n');
            string[] dataFinal = dataLine[0].Split(';');

            GameManager gm = FindObjectOfType<GameManager>();

            int myId = int.Parse(dataFinal[3]);
            myRank.text = myId.ToString();
            // Ranks above 99999 are shown as "???", like a missing one.
            if (myId > 99999) myRank.text = "???";


            if (reloadIcon)
            {
                int indexAvatar = int.Parse(dataFinal[4]);
                // Zero marks a custom image, which PostScore sends when UseMyImage is 1; that
                // image is fetched by the device id plus ".jpg".
                if (indexAvatar > 0)
                {
                    myAvatar.sprite = gm.listAvatarChoose[indexAvatar - 1];
                }
                else
                {
                    StartCoroutine(LoadMyAvatar(Modules.linkGetAvatar + idDevice + ".jpg"));
                }
            }
        }
        _resuilt.Dispose();
    }

    private IEnumerator LoadMyAvatar(string url)
    {
        // Start a download of the given URL
        var www = new WWW(url);
        // Wait for download to complete
        while (!www.isDone && string.IsNullOrEmpty(www.error)) { yield return new WaitForSeconds(0.1f); }
        if (string.IsNullOrEmpty(www.error) && url != "Null" && www.texture is Texture2D texture)
        {
            int width = texture.width;
            int height = texture.height;
            // The sprite covers at most the bottom-left 128×128 pixels of the texture, with its
            // pivot at that corner.
            if (width > 128) width = 128;
            if (height > 128) height = 128;
            myAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0f, 0f));
        }
        www.Dispose();
    }
}
