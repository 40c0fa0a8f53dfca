/*
 * Pins down edge rules of the leaderboard, the avatar picker and the game loop. Each test builds
 * its state through preferences, posted scores or direct field writes, then drives the scene with
 * typed commands. LeadBoardRules covers rank frames, very high ranks, the banner, empty tiers,
 * failed posts and editing. AvatarRules opens the picker in its constructor, so every one of its
 * tests starts inside it. GameRules covers locked spawns, badge tiers, unlock boxes, timer pauses
 * and rewards.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The leaderboard's rules: rank frames, rank limits, the banner, the list, the spinner, editing.
/// </summary>
public class LeadBoardRules : GameTest
{
    [Fact]
    public void RanksOneToFourGetTheirFramesAndFiveOnTheIndex()
    {
        // Five players scoring 90 down to 86 fill the first five rows of tier D.
        for (int i = 0; i < 5; i++) Post("p" + i, "P" + i, 90 - i);
        Start();
        Do("click ButLeadBoard", "wait 2");
        string[] frames = Enumerable.Range(0, 6).Select(i => Part<Image>(Row("TierD", i), "Avatar").sprite.name).ToArray();
        // Ranks 1 to 4 get frames bgTop1 to bgTop4 and later rows get bgOther; the avatar's child
        // 1 is on only for rank 1, and child 2 only from rank 5.
        Assert.Equal(new[] { "bgTop1", "bgTop2", "bgTop3", "bgTop4", "bgOther", "bgOther" }, frames);
        Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(0, 5).Select(i => Row("TierD", i).Find("Avatar").GetChild(1).gameObject.activeSelf));
        Assert.Equal(new[] { false, false, false, false, true }, Enumerable.Range(0, 5).Select(i => Row("TierD", i).Find("Avatar").GetChild(2).gameObject.activeSelf));
        Assert.Equal("5", Part<Text>(Row("TierD", 4), "Avatar/BGIndex/Text").text);
    }

    [Fact]
    public void HighRanksShowQuestionMarks()
    {
        string reply = Path.Combine(Path.GetTempPath(), "my-score.txt");
        Start();
        // The score reply is read from a temporary file, so any rank can be set. With 1500 the
        // avatar index shows ? while the rank bar shows the number; with 100000 the rank bar shows
        // ???.
        Modules.linkGetMyScore = "file://" + reply;
        File.WriteAllText(reply, "1;Me;12;1500;1");
        Do("click ButLeadBoard", "wait 2");
        Assert.Equal(("?", "1500"), (Part<Text>(Find("MyAvatar").transform, "BGIndex/Text").text, TextOf("MineRankText")));
        File.WriteAllText(reply, "1;Me;12;100000;1");
        Do("click ButLeadBoard", "wait 2");
        Assert.Equal("???", TextOf("MineRankText"));
    }

    [Fact]
    public void OnlyTierAWritesTheBanner()
    {
        // Bea writes the banner even though the local player uses an uploaded image; after Al
        // posts 1500, reopening the board moves the banner to Al.
        Post("b", "Bea", 700, 3);
        PlayerPrefs.SetInt("UseMyImage", 1);
        Modules.imageAvatar = new Texture2D(8, 8);
        Start();
        Do("click ButLeadBoard", "wait 2");
        Assert.Equal(("Bea", "avatar3"), (TextOf("Top1Name"), SpriteOf("Top1Avatar")));
        Post("a", "Al", 1500, 4);
        Do("click ButLeadBoard", "wait 2");
        Assert.Equal(("Al", "avatar4"), (TextOf("Top1Name"), SpriteOf("Top1Avatar")));
    }

    [Fact]
    public void ListShowsWithTierDEmpty()
    {
        // At level 600 the local player lands in tier B, which leaves tier D empty, yet the list
        // still shows.
        PlayerPrefs.SetInt("LevCount", 600);
        Start();
        Do("click ButLeadBoard", "wait 2");
        Assert.True(Shown("ListScore"));
        Assert.False(Shown("LoadingCircle"));
        Assert.Equal("NoName", Part<Text>(Row("TierB", 0), "Name").text);
    }

    [Fact]
    public void SpinnerStaysWhenThePostFails()
    {
        Start();
        // A post to an unreachable address leaves the spinner up and the list hidden.
        Modules.linkPostScore = "http://127.0.0.1:1/PostScore.php";
        Do("click ButLeadBoard", "wait 1");
        Assert.True(Shown("LoadingCircle"));
        Assert.False(Shown("ListScore"));
    }

    [Fact]
    public void SaveWithoutChangesKeepsNameAndAvatar()
    {
        PlayerPrefs.SetString("yourName", "Ann");
        PlayerPrefs.SetInt("IndexAvatar", 2);
        Start();
        // An empty type command followed by a save keeps the stored name and avatar.
        Do("click ButLeadBoard", "wait 2", "click ButEdit", "type InputName", "click ButSave");
        Assert.Equal(("Ann", 2), (PlayerPrefs.GetString("yourName"), PlayerPrefs.GetInt("IndexAvatar")));
    }

    [Fact]
    public void ExitPutsTheSavedAvatarBack()
    {
        PlayerPrefs.SetInt("IndexAvatar", 2);
        Start();
        // Picking an image, then preset 4, then exiting restores preset 2 and turns the upload
        // off; a later save stores 2 again.
        Do("click ButLeadBoard", "wait 2", "click ButEdit", "pick " + Image(64, 64), "wait 0.5", "click Avatar4", "click ButExit");
        Assert.Equal((2, 0), (Modules.indexAvatar, Modules.useMyAvatar));
        Do("click ButEdit", "click ButSave");
        Assert.Equal(2, PlayerPrefs.GetInt("IndexAvatar"));
    }
}

/// <summary>
/// The avatar picker's rules.
/// </summary>
public class AvatarRules : GameTest
{
    /// <summary>
    /// Every test in this class starts with the picker open on the leaderboard.
    /// </summary>
    public AvatarRules()
    {
        Start();
        Do("click ButLeadBoard", "wait 2", "click ButEdit");
    }

    [Fact]
    public void TallImageKeepsItsAspect()
    {
        Do("pick " + Image(100, 300), "wait 0.5");
        // A 100x300 image becomes 128x384: the width is set to 128 and the height is scaled by the
        // same factor of 3.
        Assert.Equal((128, 384), (Modules.imageAvatar.width, Modules.imageAvatar.height));
    }

    [Fact]
    public void PresetTurnsTheUploadedAvatarOff()
    {
        Do("pick " + Image(64, 64), "wait 0.5");
        Assert.Equal(1, Modules.useMyAvatar);
        Do("click Avatar2");
        // Choosing preset 2 clears the upload flag, resets the upload sprite and marks only the
        // third child of ContainAvatar.
        Assert.Equal((2, 0, "avatarBrowse"), (Modules.indexAvatar, Modules.useMyAvatar, SpriteOf("Upload")));
        Assert.Equal(new[] { false, false, true, false, false }, Find("ContainAvatar").transform.Cast<Transform>().Select(t => t.GetChild(0).gameObject.activeSelf));
    }

    [Fact]
    public void FileThatIsNoImageChangesNothing()
    {
        string path = Path.Combine(Path.GetTempPath(), "no-image.png");
        // A text file with a png name is rejected: the flag and the sprite stay unchanged and no
        // avatar texture is kept.
        File.WriteAllText(path, "no image");
        Do("pick " + path, "wait 0.5");
        Assert.Equal((0, "avatarBrowse"), (Modules.useMyAvatar, SpriteOf("Upload")));
        Assert.Null(Modules.imageAvatar);
    }

    [Fact]
    public void VideoErrorAndCancelAreHandedOn()
    {
        string video = Path.Combine(Path.GetTempPath(), "clip.mp4");
        File.WriteAllText(video, "");
        // A video, a missing file and an empty pick each produce their own log line.
        string log = Output(() => Do("pick " + video, "pick /no/such.png", "pick"));
        Assert.Contains("Playing full screen (Full, AspectFill): file://" + video, log);
        Assert.Contains("Error : No such file: /no/such.png", log);
        Assert.Contains("Cancel by user", log);
    }
}

/// <summary>
/// Spawning, progress, timer and reward rules.
/// </summary>
public class GameRules : GameTest
{
    [Fact]
    public void LockedFruitsAndBombsNeverSpawnBelowTheirLevel()
    {
        Start();
        Transform level = Find("Level").transform;
        var spawners = Enumerable.Range(0, 40).Select(i =>
        {
            var spawner = new GameObject("S" + i);
            spawner.transform.SetParent(level);
            RandomFruits fruits = spawner.AddComponent<RandomFruits>();
            // Even spawners get bombs at index 1 and odd spawners get fruits at index 2; neither
            // Fruit2 nor Bomb1 may appear, and spawners without bombs still yield a fruit.
            fruits.haveBoom = i % 2 == 0;
            fruits.indexFruits = fruits.haveBoom ? 1 : 2;
            return fruits;
        }).ToList();
        // One frame lets the newly added spawners create their children.
        Host.Frame();
        string[] spawned = spawners.Select(s => s.transform.GetChild(0).name).ToArray();
        Assert.DoesNotContain("Fruit2(Clone)", spawned);
        Assert.DoesNotContain("Bomb1(Clone)", spawned);
        Assert.All(spawners.Where(s => !s.haveBoom), s => Assert.StartsWith("Fruit", s.transform.GetChild(0).name));
    }

    [Fact]
    public void BadgeTierIsStrictlyBelowTheLevel()
    {
        Start();
        // Levels 0 and 10 give badge0, 11 gives badge1 and 51 gives badge2, so a level exactly on
        // a boundary counts as the tier below.
        Assert.Equal(new[] { "badge0", "badge0", "badge1", "badge2" }, new[] { 0, 10, 11, 51 }.Select(l => Modules.GetBadgeForLevel(l).name));
    }

    [Fact]
    public void UnlockBoxesShowOnlyOnATierChange()
    {
        PlayerPrefs.SetInt("LevCount", 12);
        Start();
        // Going from 12 to 13 stays within the same tier, so neither unlock box shows; cocktail
        // progress reads 0.8.
        PlayerPrefs.SetInt("LevCount", 13);
        Do("send Modules UpdateListCocktailNow", "send Modules CheckNewBadge");
        Assert.False(Shown("BoxCocktail") || Shown("NewBadge"));
        Assert.Equal(0.8f, Part<Image>("CocktailProcess").fillAmount, 3);
    }

    [Fact]
    public void TimerNeverLosesTimeOnStartAndPauses()
    {
        Start();
        Image fill = Part<Image>("TimeProcess");
        Part<TimerController>("BarTimer").timeMax = 10;
        Part<TimerController>("BarTimer").timePlayAudio = 8;
        Do("send BarTimer CallStart 1");
        // After 5 of 10 seconds the bar is at half. CallStart 0.2 adds no time and StopProcess
        // freezes the bar, so two paused seconds change nothing.
        Host.Run(5, false);
        Do("send BarTimer CallStart 0.2", "send BarTimer StopProcess");
        float left = fill.fillAmount;
        Assert.InRange(left, 0.49f, 0.5f);
        Assert.False(Part<AudioSource>("BarTimer").isPlaying);
        Host.Run(2, false);
        Assert.Equal(left, fill.fillAmount);
        // CallStart 0 resumes the bar; one more second brings it near 0.4, and the warning sound
        // plays.
        Do("send BarTimer CallStart 0");
        Host.Run(1, false);
        Assert.InRange(fill.fillAmount, 0.38f, 0.4f);
        Assert.True(Part<AudioSource>("BarTimer").isPlaying);
    }

    [Fact]
    public void CoinRewardAddsAndShowsCoins()
    {
        // 10 coins plus the video reward give 210, both on screen and in preferences.
        PlayerPrefs.SetInt("Coins", 10);
        Start();
        Do("click BoxShowVideo", "send Modules RewardVideo");
        Assert.Equal(("210", 210), (TextOf("Coins"), PlayerPrefs.GetInt("Coins")));
        Assert.False(Shown("BoxShowVideo"));
    }

    [Fact]
    public void SpeedBoostPausesDuringTheIntroAndEnds()
    {
        Start();
        // With a one-second boost, two seconds under the intro animation still leave the speed at
        // 3. After the menu hides, 1.1 s ends the boost and the bar plays its hide state.
        Part<XSpeedController>("BarXSpeed").timeShow = 1;
        Do("click ButWatchAd", "send Modules RewardVideo");
        Part<Animator>("Menu").Play("ManiMenuIntro");
        Modules.typeReward = 0;
        Do("click ButWatchAd");
        Host.Run(2, false);
        Assert.Equal((3, 0), (Modules.xSpeed, Modules.typeReward));
        Part<Animator>("Menu").Play("MainMenuHide");
        Host.Run(1.1f, false);
        Assert.Equal((1, "Bar3XProcessHide"), (Modules.xSpeed, Part<Animator>("BarXSpeed").state));
    }
}
