/*
 * Drives the game's scene through typed commands such as click, type, pick, wait and send, and
 * checks the results through scene lookups, saved preferences and server replies. Each test first
 * sets preferences or posts scores, then calls Start, then acts and asserts. The order matters:
 * values set after Start only show once a command or a later frame reads them again. Timed
 * behaviour is stepped with Host.Run or Host.Frame so that each assertion lands at a known moment.
 */
using System;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md, through the example's scene and typed commands.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void LeaderboardShowsTiersAndOwnRank()
    {
        // Level count 12 is set before Start, so the board later shows 12 as the own score and
        // badge1 as the own badge.
        PlayerPrefs.SetInt("LevCount", 12);
        // Posting Bob with 1200 and avatar 2 puts him at the top of tier A, one place ahead of the
        // local player, who reads rank 2.
        Post("other", "Bob", 1200, 2);
        Start();
        Do("click ButLeadBoard");
        // Straight after the click the spinner is up and the list is hidden; both flip during the
        // two-second wait.
        Assert.True(Shown("LoadingCircle"));
        Assert.False(Shown("ListScore"));
        Do("wait 2");
        Assert.False(Shown("LoadingCircle"));
        Transform top = Row("TierA", 0);
        // Reads the top row's texts and sprites: index 1, badge2, weapon1, the avatar2 picture and
        // the first-place frame bgTop1.
        Assert.Equal(new[] { "Bob", "1200", "1", "badge2", "weapon1", "avatar2", "bgTop1" }, new[]
        {
            Part<Text>(top, "Name").text, Part<Text>(top, "Score").text, Part<Text>(top, "Avatar/BGIndex/Text").text,
            Part<Image>(top, "Badge").sprite.name, Part<Image>(top, "Weapon").sprite.name,
            Part<Image>(top, "Avatar/Mask/Image").sprite.name, Part<Image>(top, "Avatar").sprite.name
        });
        // The unnamed local player defaults to NoName in tier D's first row, with the level count
        // as the score.
        Assert.Equal(new[] { "NoName", "12", "badge1" }, new[] { Part<Text>(Row("TierD", 0), "Name").text, TextOf("MyScore"), SpriteOf("MyBadge") });
        // Tier B must not be shown with its second child active.
        Assert.False(Shown("TierB") && Find("TierB").transform.GetChild(1).gameObject.activeSelf);
        // The local player's own avatar gets the second-place frame, and index 2 matches the rank
        // text.
        Assert.Equal(("bgTop2", "2", "2"), (SpriteOf("MyAvatar"), Part<Text>(Find("MyAvatar").transform, "BGIndex/Text").text, TextOf("MineRankText")));
    }

    [Fact]
    public void EditProfileSavesNameAndPresetAndPostsAgain()
    {
        Start();
        // Editing fills the name field with the stored name, NoName by default, and marks preset
        // Avatar1 as chosen.
        Do("click ButLeadBoard", "wait 2", "click ButEdit");
        Assert.Equal("NoName", Part<InputField>("InputName").text);
        Assert.True(Shown("SelectAvatar"));
        Assert.True(Find("Avatar1").transform.GetChild(0).gameObject.activeSelf);
        // Choosing preset 3 and a name containing a space, then saving, must store both values and
        // post them again.
        Do("click Avatar3", "type InputName Ann Lee", "click ButSave", "wait 2");
        Assert.Equal(("Ann Lee", 3), (PlayerPrefs.GetString("yourName"), PlayerPrefs.GetInt("IndexAvatar")));
        Assert.Equal("avatar3", Part<Image>(Find("MyAvatar").transform, "Mask/Image").sprite.name);
        // The device's record on the server must reflect the saved name and preset.
        Assert.Equal("1;Ann Lee;1;1;3", Ask("GetMyScore.php", "idDevice=me"));
        Assert.False(Shown("InputName"));
    }

    [Fact]
    public void OwnAvatarIsResizedUploadedAndLoadedBack()
    {
        Start();
        // A 400x200 image is picked and scaled down to 256x128, which keeps the 2:1 aspect, and
        // the uploaded avatar is switched on.
        Do("click ButLeadBoard", "wait 2", "click ButEdit", "pick " + Image(400, 200), "wait 1");
        Sprite picked = Part<Image>("Upload").sprite;
        Assert.Equal((256f, 128f, 1), (picked.rect.width, picked.rect.height, Modules.useMyAvatar));
        Do("click ButSave", "wait 3");
        Assert.Equal(1, PlayerPrefs.GetInt("UseMyImage"));
        // After the save the image can be fetched under the device id, and the last field of the
        // score record becomes 0.
        Assert.Equal(HttpStatusCode.OK, Get("any/avatars/me.jpg").StatusCode);
        Assert.EndsWith(";0", Ask("GetMyScore.php", "idDevice=me"));
        // All three places that show the own avatar use the 256-wide uploaded texture, cropped to
        // a 128x128 square sprite.
        foreach (Image avatar in new[] { Part<Image>(Find("MyAvatar").transform, "Mask/Image"), Part<Image>("MineAvatar"), Part<Image>(Row("TierD", 0), "Avatar/Mask/Image") })
            Assert.Equal((256, 128f, 128f), (avatar.sprite.texture.width, avatar.sprite.rect.width, avatar.sprite.rect.height));
    }

    [Fact]
    public void TopBannerShowsLocalThenBestPlayer()
    {
        // At start the banner is filled from local preferences; after the reply the best posted
        // player replaces it.
        PlayerPrefs.SetString("yourName", "Me");
        PlayerPrefs.SetInt("IndexAvatar", 2);
        PlayerPrefs.SetInt("LevCount", 12);
        Post("best", "Best", 2000, 4);
        Start();
        Assert.Equal(("Me", "avatar2", "badge1"), (TextOf("Top1Name"), SpriteOf("Top1Avatar"), SpriteOf("Top1Badge")));
        Do("wait 2");
        Assert.Equal(("Best", "avatar4", "badge2"), (TextOf("Top1Name"), SpriteOf("Top1Avatar"), SpriteOf("Top1Badge")));
    }

    [Fact]
    public void RankBarShowsRankAndAvatar()
    {
        // Before the reply arrives the rank reads ???; with one better score posted, the player
        // then reads rank 2.
        PlayerPrefs.SetInt("IndexAvatar", 3);
        Post("best", "Best", 2000);
        Start();
        Assert.Equal(("???", "avatar3"), (TextOf("MineRankText"), SpriteOf("MineAvatar")));
        Do("wait 2");
        Assert.Equal(("2", "avatar3"), (TextOf("MineRankText"), SpriteOf("MineAvatar")));
    }

    [Fact]
    public void SpawnersCreateFruitsAndNewFruitBoxShowsOnItsLevel()
    {
        // At level 5 the first three spawners must yield fruits, and TotalFruit must equal the
        // fruits counted across all four spawners.
        PlayerPrefs.SetInt("LevCount", 5);
        Start();
        var spawned = Enumerable.Range(0, 4).Select(i => Find("Spawner" + i).transform.GetChild(0).name).ToList();
        Assert.All(spawned.Take(3), n => Assert.StartsWith("Fruit", n));
        Assert.Equal(spawned.Count(n => n.StartsWith("Fruit")), Modules.TotalFruit);
        Assert.False(Shown("NewFruitBox"));
        // The new-fruit box appears only once the check is sent, while the bomb box stays hidden
        // at this level.
        Do("send Modules CheckShowNewFruits");
        Assert.True(Shown("NewFruitBox"));
        Assert.False(Shown("NewBombBox"));
    }

    [Fact]
    public void LevelObjectsMove()
    {
        Start();
        // After 1.2 s every slot on the wheel is jointed to the wheel's body and the wheel's motor
        // is turning.
        Host.Run(1.2f, false);
        GameObject wheel = Find("Wheel");
        foreach (Transform slot in wheel.transform)
            Assert.Same(wheel.GetComponent<Rigidbody2D>(), slot.GetChild(0).GetComponent<Joint2D>().connectedBody);
        Assert.NotEqual(0, wheel.GetComponent<HingeJoint2D>().motor.motorSpeed);
        Assert.True(Shown("Group0") || Shown("Group1"));
        Assert.False(Shown("Group2"));
        Assert.InRange(Find("Blade").transform.localEulerAngles.z, -260, -230);
        Assert.NotEqual(0, Find("Floater").transform.localPosition.x);
        // The generator's spawn points lie at x -2, 0 and 2.
        Assert.Equal(new[] { -2f, 0, 2 }, Part<FruitGenerator>("Generator").Pos.Select(p => p.x));
    }

    [Fact]
    public void TimerWarnsThenEndsTheGame()
    {
        Start();
        var timer = Part<TimerController>("BarTimer");
        // A two-second timer with a one-second audio threshold. At 0.5 s it is silent, at 1.2 s
        // the warning plays with no fail box yet, and at 2.2 s the fail box shows, the knife is
        // hidden and the fill is 0.
        timer.timeMax = 2;
        timer.timePlayAudio = 1;
        Do("send BarTimer CallStart 1");
        Host.Run(0.5f, false);
        Assert.False(Part<AudioSource>("BarTimer").isPlaying);
        Host.Run(0.7f, false);
        Assert.True(Part<AudioSource>("BarTimer").isPlaying);
        Assert.False(Shown("BoxFailed"));
        Host.Run(1, false);
        Assert.True(Shown("BoxFailed"));
        Assert.False(Part<SpriteRenderer>("Knife").enabled);
        Assert.Equal(0, Part<Image>("TimeProcess").fillAmount);
    }

    [Fact]
    public void LivesAreLostAndReset()
    {
        Start();
        Animator[] lives = Find("Lives").transform.Cast<Transform>().Select(t => t.GetComponent<Animator>()).ToArray();
        Do("send Lives ReductLife 1");
        // Losing one life plays BGLifePlay on the first of the three hearts only; the others keep
        // an empty state.
        Assert.Equal(new[] { "BGLifePlay", "", "" }, lives.Select(l => l.state));
        Assert.False((bool)Find("Lives").SendMessage("CheckGameOver"));
        // Losing five more lives makes CheckGameOver true; ResetLife sets every heart to idle and
        // clears the game over.
        Do("send Lives ReductLife 5");
        Assert.True((bool)Find("Lives").SendMessage("CheckGameOver"));
        Do("send Lives ResetLife");
        Assert.All(lives, l => Assert.Equal("BGLifeIdle", l.state));
        Assert.False((bool)Find("Lives").SendMessage("CheckGameOver"));
    }

    [Fact]
    public void ReviveAfterVideoHidesFailBoxAndRestartsTimer()
    {
        Start();
        Part<TimerController>("BarTimer").timeMax = 10;
        Do("send BarTimer CallStart 1");
        // 10.1 s runs past the 10 s limit. The video reward then hides the fail box, shows the
        // knife again and refills the bar to about a fifth.
        Host.Run(10.1f, false);
        Assert.True(Shown("BoxFailed"));
        Do("send Modules RewardVideo");
        Assert.False(Shown("BoxFailed"));
        Assert.True(Part<SpriteRenderer>("Knife").enabled);
        Assert.InRange(Part<Image>("TimeProcess").fillAmount, 0.19f, 0.2f);
    }

    [Fact]
    public void CocktailBarShowsProgressAndUnlockBox()
    {
        // At level 10, cocktail3 is next at half progress.
        PlayerPrefs.SetInt("LevCount", 10);
        Start();
        Assert.Equal(("cocktail3", 0.5f), (SpriteOf("NextCocktail"), Part<Image>("CocktailProcess").fillAmount));
        Assert.StartsWith("cocktail", SpriteOf("RandomCocktail"));
        Assert.False(Shown("BoxCocktail"));
        // Raising the level to 30 and sending UpdateListCocktailNow reveals cocktail4 and hides
        // the progress bar.
        PlayerPrefs.SetInt("LevCount", 30);
        Do("send Modules UpdateListCocktailNow");
        Assert.Equal("cocktail4", SpriteOf("NewCocktail"));
        Assert.False(Shown("BarCocktail"));
    }

    [Fact]
    public void NewBadgeShowsOnANewTier()
    {
        // Level 12 shows badge1 on both the banner and the board; at 51, CheckNewBadge brings up
        // badge2 with its sound.
        PlayerPrefs.SetInt("LevCount", 12);
        Start();
        Do("click ButLeadBoard");
        Assert.Equal(("badge1", "badge1"), (SpriteOf("Top1Badge"), SpriteOf("MyBadge")));
        Assert.False(Shown("NewBadge"));
        PlayerPrefs.SetInt("LevCount", 51);
        Do("send Modules CheckNewBadge", "click NewBadge");
        Assert.Equal("badge2", SpriteOf("NewBadgeImage"));
        Assert.True(Part<AudioSource>("NewBadge").isPlaying);
    }

    [Fact]
    public void SoundsPlay()
    {
        Start();
        var wow = Part<AudioSource>("PlayWow");
        // Seven misses, one hit, then seven more misses leave the wow sound silent; the miss after
        // that makes it play.
        for (int i = 0; i < 7; i++) Do("send Modules CheckPlayWow false");
        Do("send Modules CheckPlayWow true");
        for (int i = 0; i < 7; i++) Do("send Modules CheckPlayWow false");
        Assert.False(wow.isPlaying);
        Do("send Modules CheckPlayWow false", "send Sounds PlayAudioCreate", "click ButSound");
        Assert.StartsWith("wow", wow.clip.name);
        Assert.StartsWith("create", Part<AudioSource>("Sounds").clip.name);
        Assert.True(wow.isPlaying && Part<AudioSource>("Sounds").isPlaying && Part<AudioSource>("ButSound").isPlaying);
        Assert.True(Part<AudioSource>("Speaker").isPlaying);
        // Once the speaker sprite is off screen, the next frame stops its audio.
        Part<SpriteRenderer>("Speaker").isVisible = false;
        Host.Frame();
        Assert.False(Part<AudioSource>("Speaker").isPlaying);
    }

    [Fact]
    public void MenuHelpers()
    {
        Start();
        Do("click ButShopCoin");
        Assert.True(Shown("ShopCoinBox"));
        Do("click ButCloseShop");
        Assert.False(Shown("ShopCoinBox"));
        // At 1.1 s the loading text reads Loading.. with no notice shown; by 2.1 s the loading box
        // is gone and both offers are visible.
        Host.Run(1.1f, false);
        Assert.Equal("Loading..", TextOf("LoadingText"));
        Assert.False(Shown("Notice"));
        Host.Run(1, false);
        Assert.False(Shown("LoadingBox"));
        Assert.True(Shown("RemoveAdOffer") && Shown("SpecialPackOffer"));
        // Setting both purchase flags hides both offers on the next frame.
        PlayerPrefs.SetInt("RemoveAd", 1);
        PlayerPrefs.SetInt("SpecialPack", 1);
        Host.Frame();
        Assert.False(Shown("RemoveAdOffer") || Shown("SpecialPackOffer"));
    }

    [Fact]
    public void SmallCalls()
    {
        Start();
        DateTime now = DateTime.Now;
        // CheckChristmas is true only from 22 to 27 December, judged by today's date.
        Assert.Equal(now.Month == 12 && now.Day >= 22 && now.Day <= 27, Find("Modules").SendMessage("CheckChristmas"));
        var texture = new Texture2D(2, 1);
        texture.SetPixels(new[] { Color.blue, new Color(1, 0, 0, 1) });
        // Switching to RGB24 keeps the size and the pixels of a texture with opaque colours.
        Texture2D changed = texture.ChangeFormat(TextureFormat.RGB24);
        Assert.Equal((TextureFormat.RGB24, 2), (changed.format, changed.width));
        Assert.Equal(texture.GetPixels(), changed.GetPixels());
        // A single CheckShowInterAd leaves countTimeInterAd at 1.
        Do("send Modules CheckShowInterAd");
        Assert.Equal(1, Modules.countTimeInterAd);
    }
}
