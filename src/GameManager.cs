using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's hub: holds the scene objects and tuning lists set in the inspector and hands them
/// to Modules in Awake, before any other script uses them.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject containAvatar;
    public Sprite avatarBrowse;
    public List<Sprite> listAvatarChoose;
    public GameObject barTimer;
    public GameObject boxShowVideo;
    public GameObject mineRankBar;
    public Sprite bgTop1;
    public Sprite bgTop2;
    public Sprite bgTop3;
    public Sprite bgTop4;
    public Sprite bgOther;

    public List<GameObject> listFriuts;
    public List<GameObject> listBooms;
    public List<IndexLevelFruits> listIndexFruits;
    public List<IndexLevelFruits> listIndexBooms;
    public List<LevelCocktail> listLevelCocktail;
    public List<LevelBadge> listLevelBadge;
    public GameObject barCocktail;
    public GameObject boxCocktail;
    public GameObject playWow;
    public GameObject barXSpeed;
    public GameObject boxFailed;
    public GameObject myBadge;

    void Awake()
    {
        Modules.listFriuts = listFriuts;
        Modules.listBooms = listBooms;
        Modules.listIndexFruits = listIndexFruits;
        Modules.listIndexBooms = listIndexBooms;
        Modules.listLevelCocktail = listLevelCocktail;
        Modules.listLevelBadge = listLevelBadge;
        Modules.barCocktail = barCocktail;
        Modules.boxCocktail = boxCocktail;
        Modules.playWow = playWow;
        Modules.barXSpeed = barXSpeed;
        Modules.boxFailed = boxFailed;
        Modules.myBadge = myBadge;

        // The saved choice, so a Save without a new choice keeps it.
        Modules.indexAvatar = PlayerPrefs.GetInt("IndexAvatar", 1);
        Modules.useMyAvatar = PlayerPrefs.GetInt("UseMyImage", 0);

        // Child 0 is the Upload entry; preset child n saves n and shows listAvatarChoose[n - 1].
        for (int i = 0; i < containAvatar.transform.childCount; i++)
        {
            Transform child = containAvatar.transform.GetChild(i);
            child.GetComponent<AvatarChoose>().indexAvatar = i;
            if (i > 0) child.GetComponent<Image>().sprite = listAvatarChoose[i - 1];
        }

        // The first calls only record the starting tiers.
        Modules.CheckNewBadge();
        Modules.UpdateListCocktailNow();
    }
}
