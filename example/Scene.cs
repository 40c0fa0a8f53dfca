/*
 * Builds the whole game scene in code. Build creates an inactive root and fills GameManager's
 * lists with named blank sprites and clips. It makes the menu, progress and sound objects and
 * hands their components to one another, and BuildLevel and BuildLeadBoard add the level and
 * leaderboard before the root is activated. Make and the small helpers around it each create one
 * object, component or asset under a parent, and object names are the names Program's commands
 * use. PointLinks stands apart, rewriting Modules' server links before Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scene as its scene file would hold it: objects, components, inspector values and
/// button wiring. The art is blank placeholders named for what they stand for.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Points Modules' server links at GAME_SERVER (default http://127.0.0.1:5080/GameServer/) in
    /// place of linkOldWGL.
    /// </summary>
    public static void PointLinks()
    {
        // The default ends in a slash, so the kept remainder of each link follows as a path.
        string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080/GameServer/";
        string Point(string link) => link.StartsWith(Modules.linkOldWGL) ? server + link.Substring(Modules.linkOldWGL.Length) : link;
        Modules.linkGetMyScore = Point(Modules.linkGetMyScore);
        Modules.linkGetScores = Point(Modules.linkGetScores);
        Modules.linkPostScore = Point(Modules.linkPostScore);
        Modules.linkPostAvatar = Point(Modules.linkPostAvatar);
        Modules.linkGetAvatar = Point(Modules.linkGetAvatar);
    }

    /// <summary>
    /// Parent must not be null. An object made under the inactive root stays asleep until the root
    /// is activated, even with active true; active false keeps it asleep until something activates
    /// it.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent.transform);
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// Returns the new component, not the object; callers reach the object through gameObject.
    /// </summary>
    static T Make<T>(string name, GameObject parent, bool active = true) where T : Component => Make(name, parent, active).AddComponent<T>();

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Make<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Image Picture(string name, GameObject parent, Sprite sprite = null)
    {
        var picture = Make<Image>(name, parent);
        picture.sprite = sprite;
        return picture;
    }

    /// <summary>
    /// Adds a new Button; Program's "click NAME" finds it by the object's name and invokes this
    /// listener.
    /// </summary>
    static void Press(GameObject button, UnityAction call) => button.AddComponent<Button>().onClick.AddListener(call);

    /// <summary>
    /// A Sprite carrying only a name, which Program's "show" prints.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Both ends are included: Arts("cocktail", 1, 4) gives cocktail1 to cocktail4, four sprites.
    /// </summary>
    static List<Sprite> Arts(string name, int from, int to) => Enumerable.Range(from, to - from + 1).Select(i => Art(name + i)).ToList();

    static List<AudioClip> Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToList();

    static AudioSource Sound(GameObject owner, string clip)
    {
        var source = owner.AddComponent<AudioSource>();
        // A null name leaves the source with no clip.
        source.clip = clip == null ? null : new AudioClip { name = clip };
        return source;
    }

    // An avatar frame: 0 Mask holding the avatar Image, 1 Crown (rank 1), 2 BGIndex with the rank
    // Text (rank 5 and above).
    static Image Frame(string name, GameObject parent)
    {
        Image frame = Picture(name, parent);
        // BuildLeadBoard reaches the avatar Image and the rank Text by child index, so the order
        // Mask, Crown, BGIndex and each holder's single child must stay.
        Picture("Image", Make("Mask", frame.gameObject));
        Make("Crown", frame.gameObject);
        Label("Text", Make("BGIndex", frame.gameObject));
        return frame;
    }

    static RandomFruits Spawner(string name, GameObject parent, bool haveBoom)
    {
        var spawner = Make<RandomFruits>(name, parent);
        spawner.haveBoom = haveBoom;
        return spawner;
    }

    /// <summary>
    /// Builds the scene inactive, then activates it, so GameManager's Awake runs first and the
    /// other scripts start on the first frame.
    /// </summary>
    public static GameObject Build()
    {
        // Everything below is created under this inactive root, so no script wakes until the
        // SetActive(true) at the end.
        var scene = new GameObject("Scene");
        scene.SetActive(false);
        List<Sprite> cocktails = Arts("cocktail", 1, 4);
        List<Sprite> badges = Arts("badge", 0, 2);

        // GameManager's fields must all be set before activation, since its Awake copies them into
        // Modules.
        var gm = Make<GameManager>("GameManager", scene);
        Make<Modules>("Modules", scene);
        // The templates sit under an inactive parent, so "show" skips them and GameObject.Find
        // cannot reach them.
        GameObject prefabs = Make("Prefabs", scene, false);
        gm.listFriuts = new List<GameObject> { Make("Fruit0", prefabs), Make("Fruit1", prefabs), Make("Fruit2", prefabs) };
        gm.listBooms = new List<GameObject> { Make("Bomb0", prefabs), Make("Bomb1", prefabs) };
        gm.listIndexFruits = new List<IndexLevelFruits> { new IndexLevelFruits(2, 5, Make("NewFruitBox", scene, false)) };
        gm.listIndexBooms = new List<IndexLevelFruits> { new IndexLevelFruits(1, 8, Make("NewBombBox", scene, false)) };
        // Each entry gets a one-sprite list cut from the shared cocktails by GetRange(index, 1):
        // the entry with 15 holds cocktail3. The same list also goes to RandomCocktail below.
        gm.listLevelCocktail = new List<LevelCocktail>
        {
            new LevelCocktail(0, cocktails.GetRange(0, 1)), new LevelCocktail(5, cocktails.GetRange(1, 1)),
            new LevelCocktail(15, cocktails.GetRange(2, 1)), new LevelCocktail(30, cocktails.GetRange(3, 1))
        };
        gm.listLevelBadge = new List<LevelBadge> { new LevelBadge(0, badges[0]), new LevelBadge(10, badges[1]), new LevelBadge(50, badges[2]) };
        // Four sprites for the four presets made in BuildLeadBoard: GameManager.Awake gives preset
        // child n the sprite at n - 1, so a fifth preset without a fifth sprite would index past
        // the list.
        gm.listAvatarChoose = Arts("avatar", 1, 4);
        gm.avatarBrowse = Art("avatarBrowse");
        gm.bgTop1 = Art("bgTop1");
        gm.bgTop2 = Art("bgTop2");
        gm.bgTop3 = Art("bgTop3");
        gm.bgTop4 = Art("bgTop4");
        gm.bgOther = Art("bgOther");

        // The menu.
        var top1 = Make<GetInforTop1>("Top1", scene);
        top1.nameTop = Label("Top1Name", top1.gameObject);
        top1.avatarTop = Picture("Top1Avatar", top1.gameObject);
        top1.bagdeTop = Picture("Top1Badge", top1.gameObject);
        var mineRank = Make<MineRankController>("MineRank", scene);
        mineRank.myAvatar = Picture("MineAvatar", mineRank.gameObject);
        mineRank.myRank = Label("MineRankText", mineRank.gameObject);
        gm.mineRankBar = mineRank.gameObject;
        var menu = Make<Animator>("Menu", scene);
        var xSpeed = Make<XSpeedController>("BarXSpeed", scene);
        xSpeed.gameObject.AddComponent<Animator>();
        xSpeed.process = Picture("XSpeedProcess", xSpeed.gameObject);
        // The bar has an Animator of its own, but myAni is the Menu's.
        xSpeed.myAni = menu;
        gm.barXSpeed = xSpeed.gameObject;
        Press(Make("ButWatchAd", scene), xSpeed.CallWatchAd);
        GameObject coins = Make<CoinScript>("Coins", scene).gameObject;
        coins.AddComponent<Text>();
        coins.AddComponent<TestCoin>();
        gm.boxShowVideo = Make("BoxShowVideo", scene);
        // The listener only sets Modules.typeReward to 1; BoxFailed sets it to 0 in BuildLevel.
        Press(gm.boxShowVideo, () => Modules.typeReward = 1);
        // Starts hidden, so ButCloseShop inside it cannot be clicked by name until something
        // activates the box.
        var shopCoinBox = Make<DeactiveMe>("ShopCoinBox", scene, false);
        Press(Make("ButCloseShop", shopCoinBox.gameObject), shopCoinBox.DeactiveMeNow);
        var shopCoin = Make<CoinShopClick>("ButShopCoin", scene);
        shopCoin.shopCoinBox = shopCoinBox.gameObject;
        Press(shopCoin.gameObject, shopCoin.ButShopCoinClick);
        Make<CheckBuyRemoveAd>("RemoveAdOffer", scene);
        GameObject special = Make<CheckSpecialPack>("SpecialPackOffer", scene).gameObject;
        special.AddComponent<CanvasGroup>();
        // This Button gets no listener here.
        special.AddComponent<Button>();
        GameObject loadingBox = Make("LoadingBox", scene);
        var loading = Make<TextLoading>("LoadingText", loadingBox);
        loading.containBox = loadingBox;
        loading.gameObject.AddComponent<Text>();
        var notice = Make<AutoDeactive>("Notice", scene);
        notice.textShow = Label("NoticeText", notice.gameObject, "Welcome back!");

        // Progress: cocktails and badges.
        gm.barCocktail = Make("BarCocktail", scene);
        Picture("NextCocktail", gm.barCocktail);
        Picture("CocktailProcess", Make("CocktailFill", gm.barCocktail));
        // BoxCocktail and its panel start hidden.
        gm.boxCocktail = Make("BoxCocktail", scene, false);
        Picture("NewCocktail", Make("CocktailPanel", gm.boxCocktail));
        var randomCocktail = Make<RandomCocktail>("RandomCocktail", scene);
        randomCocktail.listCocktail = cocktails;
        // The Image sits on RandomCocktail's own object.
        randomCocktail.myImage = randomCocktail.gameObject.AddComponent<Image>();
        // Starts hidden with its sound, picture and button; gm.myBadge passes it to Modules in
        // Awake.
        var newBadge = Make<ChangeBadge>("NewBadge", scene, false);
        Sound(newBadge.gameObject, "badgeSound");
        Picture("NewBadgeImage", newBadge.gameObject);
        Press(newBadge.gameObject, newBadge.ChangeMyBadge);
        gm.myBadge = newBadge.gameObject;

        // Sounds.
        var wow = Make<RandomWowAudio>("PlayWow", scene);
        wow.listAudioWow = Clips("wow1", "wow2", "wow3");
        // No clip is given; RandomWowAudio holds the wow clips in its list.
        Sound(wow.gameObject, null);
        gm.playWow = wow.gameObject;
        var sounds = Make<PlayListAudio>("Sounds", scene);
        sounds.audioCreate = Clips("create1", "create2");
        sounds.audioGoes = Clips("goes1", "goes2");
        sounds.audioDone = Clips("done1", "done2");
        Sound(sounds.gameObject, null);
        var buttonSound = Make<PlayAudio>("ButSound", scene);
        Sound(buttonSound.gameObject, "buttonClick");
        // myAudio is the button's own object, which carries the buttonClick source.
        buttonSound.myAudio = buttonSound.gameObject;
        Press(buttonSound.gameObject, buttonSound.CallPlayAudio);

        // Both are built while the root is still inactive, so activation wakes them with the rest.
        BuildLevel(scene, gm);
        BuildLeadBoard(scene, gm, top1.gameObject);
        scene.SetActive(true);
        return scene;
    }

    static void BuildLevel(GameObject scene, GameManager gm)
    {
        GameObject level = Make("Level", scene);
        var wheel = Make<Rigidbody2D>("Wheel", level).gameObject;
        wheel.AddComponent<HingeJoint2D>();
        var rotation = wheel.AddComponent<RandomRotation>();
        // RotSpeed is not public, so reflection sets it; if the field is renamed, GetField returns
        // null and SetValue throws, stopping Build.
        typeof(RandomRotation).GetField("RotSpeed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rotation, new float[] { 150, -150, 200, -200 });
        // Keys (0, 0.2), (1, 1) and (2, 0.2) rise to 1 and fall back over two units of curve time.
        rotation.animationCurves = new List<AnimationCurve> { new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(1, 1), new Keyframe(2, 0.2f)) };
        // Four slots on the wheel; i == 3 makes Spawner3 the only one with haveBoom set. Each
        // spawner object also gets a HingeJoint2D.
        for (int i = 0; i < 4; i++) Spawner("Spawner" + i, Make("Slot" + i, wheel), i == 3).gameObject.AddComponent<HingeJoint2D>();

        var toss = Make<TossController>("Toss", level);
        for (int i = 0; i < 3; i++)
        {
            // Three hidden groups, each with a disabled Animator and a Fruits child; i < 2 gives
            // spawners to the first two only, so Fruits2 stays empty.
            GameObject group = Make("Group" + i, toss.gameObject, false);
            group.AddComponent<Animator>().enabled = false;
            GameObject fruits = Make("Fruits" + i, group);
            if (i < 2) Spawner("TossSpawner" + i, fruits, false);
        }

        var generator = Make<StorePos>("Generator", level).gameObject;
        // i * 2 - 2 places Place0, Place1 and Place2 at x = -2, 0 and 2, all at y = 1.
        for (int i = 0; i < 3; i++) Make("Place" + i, generator).transform.localPosition = new Vector3(i * 2 - 2, 1, 0);
        // KnifeScript.SetGameOver disables this SpriteRenderer, so "show" then lists the knife as
        // "sprite hidden".
        Make<KnifeScript>("Knife", level).gameObject.AddComponent<SpriteRenderer>();
        Make<RotateWeapon>("Blade", level);
        var floater = Make<TrignometricMovement>("Floater", level);
        floater.Distance = new Vector3(1, 0.5f, 0);
        floater.MovementFrequency = new Vector3(2, 2, 0);
        floater.circular = true;

        var timer = Make<TimerController>("BarTimer", level);
        Sound(timer.gameObject, "timeWarning");
        timer.timeProcess = Picture("TimeProcess", timer.gameObject);
        gm.barTimer = timer.gameObject;
        var lives = Make<LifeController>("Lives", level);
        // Three lives, with one Life child holding an Animator.
        lives.maxLife = 3;
        Make<Animator>("Life", lives.gameObject);
        // Starts hidden; KnifeScript.SetGameOver shows it.
        gm.boxFailed = Make("BoxFailed", level, false);
        Press(gm.boxFailed, () => Modules.typeReward = 0);
        var speaker = Make<CheckAudioInCam>("Speaker", level);
        speaker.gameObject.AddComponent<SpriteRenderer>();
        speaker.myAudio = Sound(speaker.gameObject, "ambience");
        // Play is called at build time, before the root is active.
        speaker.myAudio.Play();
    }

    static void BuildLeadBoard(GameObject scene, GameManager gm, GameObject top1)
    {
        // The board starts hidden; only the ButLeadBoard listener at the end shows it.
        var board = Make<LeadBoard>("LeadBoard", scene, false);
        GameObject panel = board.gameObject;
        board.avatarTop = top1;
        board.loadingCicle = Make("LoadingCircle", panel);
        board.listScoreParent = Make("ListScore", panel);
        var tiers = new List<GameObject>();
        // Four tiers named and headed by score band, in order, so tiers[0] is TierA, headed
        // "1000+".
        foreach (var (name, header) in new[] { ("TierA", "1000+"), ("TierB", "500-1000"), ("TierC", "100-500"), ("TierD", "0-100") })
        {
            GameObject tier = Make(name, board.listScoreParent);
            Label(name + "Header", tier, header);
            // One row per tier, holding an avatar frame, name, score, badge and weapon.
            GameObject row = Make("Row", tier);
            Frame("Avatar", row);
            Label("Name", row);
            Label("Score", row);
            Picture("Badge", row);
            Picture("Weapon", row);
            tiers.Add(tier);
        }
        board.listScoreA = tiers[0];
        board.listScoreB = tiers[1];
        board.listScoreC = tiers[2];
        board.listScoreD = tiers[3];

        GameObject mine = Make("MyRow", panel);
        Image myFrame = Frame("MyAvatar", mine);
        board.containMyAvatar = myFrame.gameObject;
        // Frame child 0 is Mask, whose child 0 is the avatar Image; child 2 is BGIndex, whose
        // child 0 is the rank Text.
        board.myAvatar = myFrame.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        board.myIndex = myFrame.transform.GetChild(2).GetChild(0).GetComponent<Text>();
        board.myName = Label("MyName", mine);
        board.myInput = Make<InputField>("InputName", mine);
        board.myScore = Label("MyScore", mine);
        board.myBadge = Picture("MyBadge", mine);
        board.containWeapon = Make("Weapons", panel, false);
        // Three hidden children named "0", "1" and "2", each with an "Image" showing weapon0 to
        // weapon2.
        for (int i = 0; i < 3; i++) Picture("Image", Make(i.ToString(), board.containWeapon), Art("weapon" + i));

        Press(Make("ButEdit", panel), board.ButtonEditClick);
        // Save and Exit are kept as fields besides being wired.
        board.butSave = Make("ButSave", panel);
        Press(board.butSave, board.ButtonSaveClick);
        board.butExit = Make("ButExit", panel);
        Press(board.butExit, board.ButtonExitClick);

        board.selectAvatar = Make<Animator>("SelectAvatar", panel, false).gameObject;
        gm.containAvatar = Make("ContainAvatar", board.selectAvatar);
        // Child 0 is Upload with the browse sprite; children 1 to 4 are presets with no sprite
        // until GameManager.Awake gives them listAvatarChoose[0] to [3]. Each has a hidden
        // Selected child.
        for (int i = 0; i < 5; i++)
        {
            var choice = Make<AvatarChoose>(i == 0 ? "Upload" : "Avatar" + i, gm.containAvatar);
            choice.typeAvatar = i == 0 ? TypeAvatar.Upload : TypeAvatar.Preset;
            choice.gameObject.AddComponent<Image>().sprite = i == 0 ? gm.avatarBrowse : null;
            Make("Selected", choice.gameObject, false);
            Press(choice.gameObject, choice.ButAvatarClick);
        }
        // Lives on the root, outside the hidden board, so it can be clicked; it activates the
        // panel before calling CallStart.
        Press(Make("ButLeadBoard", scene), () =>
        {
            panel.SetActive(true);
            board.CallStart();
        });
    }
}
