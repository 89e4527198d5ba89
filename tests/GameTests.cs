/*
 * Exercises the game's menus, levels, lives, ads, tutorial and camera by building its scene,
 * feeding it scripted input lines and checking UI text, visibility and the values saved in
 * PlayerPrefs. Each test begins in the constructor's Start, which clears the engine, resets the
 * rewarded video, wipes the save and builds and runs the scene. Calling Start(freshSave: false)
 * later restarts on the save a test has just written, which is how persistence is checked. Do
 * passes lines to the scene in order: "wait" lines advance time, and other lines name an object
 * and the handler to run on it.
 */
using System;
using System.IO;
using System.Linq;
using Com.NorvoNix;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Every helper below looks names up through this field, so after each Start they read the
    /// newly built scene.
    /// </summary>
    Scene s;

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from a wiped save and a new
    /// scene.
    /// </summary>
    public GameTests() => Start();

    // A start of the game: the example's scene, built anew and run for its first frame.
    void Start(bool freshSave = true)
    {
        // Clearing and resetting come before the build so the new scene does not begin with the
        // previous run's objects or ad state.
        Engine.Clear();
        RewardBasedVideoAd.Reset();
        // Skipping DeleteAll keeps whatever the test wrote, so the new start loads it.
        if (freshSave) PlayerPrefs.DeleteAll();
        s = Scene.Build();
        // One frame runs here, so assertions made right after Start see the state the start-up
        // code left.
        Engine.Frame();
    }

    void Do(params string[] lines)
    {
        foreach (string line in lines) s.Do(line);
    }

    /// <summary>
    /// Each lookup needs an object of that exact name in the scene and, where a component is read,
    /// that component on it.
    /// </summary>
    string Text(string name) => s[name].GetComponent<Text>().text;
    bool Shown(string name) => s[name].activeInHierarchy;
    bool Pressable(string name) => s[name].GetComponent<Button>().interactable;
    float X(string name) => s[name].transform.position.x;
    PlayerS Player => s["Player"].GetComponent<PlayerS>();
    MGameManager Game => s["Managers"].GetComponent<MGameManager>();

    /// <summary>
    /// Opens level selection, presses the level's button, then waits past the start delay, which
    /// the countdown test shows is over 0.9 s and under 1.4 s.
    /// </summary>
    void StartLevel(string id) => Do("Managers Play", "Button" + id + " aStartt", "wait 1.3");
    /// <summary>
    /// The pillar test shows a stay of 0.1 s is not counted but 0.2 s is, so the 0.3 s stand here
    /// counts a pillar once.
    /// </summary>
    void Land(string pillar) => Do("enter " + pillar, "stay " + pillar, "wait 0.3", "exit " + pillar);

    // Level 2 of world 0: the first level with a countdown (41 s).
    void StartLevel2()
    {
        // Saved key n set to 0 opens level n + 1 across the world's numbering: "1" opens 0-2 here,
        // as LevelSelectionShowsTheSavedProgress checks, and "24" opens 0-25.
        PlayerPrefs.SetInt("1", 0);
        StartLevel("0-2");
    }

    [Fact]
    public void StartUpShowsLoadingForTwoSecondsAndTheSavedLives()
    {
        // Loading stays up past 1.9 s and is gone by 2.1 s.
        Do("wait 1.9");
        Assert.True(Shown("Loading"));
        Do("wait 0.2");
        Assert.False(Shown("Loading"));
        // A wiped save starts at 10 lives, and start-up writes that value back to the save.
        Assert.Equal("10", Text("Lives"));
        Assert.Equal(10, PlayerPrefs.GetInt("Lives"));

        PlayerPrefs.SetInt("Lives", 3);
        // Saved flags read 0 as false once the game restarts on this save.
        PlayerPrefs.SetInt("useLives", 0);
        PlayerPrefs.SetInt("showAds", 0);
        Start(freshSave: false);
        Assert.Equal("3", Text("Lives"));
        Assert.False(Game.useLives);
        Assert.False(Game.showAds);
    }

    [Fact]
    public void MainMenuOpensAndClosesItsPanels()
    {
        Do("Managers MainM Settings");
        Assert.True(Shown("Settings"));
        Do("Managers MainM CloseSettings", "Managers MainM Shop");
        Assert.False(Shown("Settings"));
        Assert.True(Shown("Shop"));
        Do("Managers MainM CloseShop", "Managers Play");
        Assert.False(Shown("Shop"));
        Assert.True(Shown("LevelSelection"));
        Do("Managers Back");
        Assert.False(Shown("LevelSelection"));

        Do("Managers Rate");
        Assert.Equal(Game.RateURL, Application.openedURL);
        // Clearing openedURL first means a null afterwards proves the empty URL opened nothing.
        Application.openedURL = null;
        Game.RateURL = "";
        // Console output is captured so the logged error can be checked, then restored before
        // asserting.
        TextWriter output = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Do("Managers Rate");
        Console.SetOut(output);
        Assert.Contains("URL cannot be empty", log.ToString());
        Assert.Null(Application.openedURL);

        // Exit is checked through Application.quitting.
        Do("Managers Exit");
        Assert.True(Application.quitting);
    }

    [Fact]
    public void SoundButtonsMuteEverySourceAndLevelsSwitchTheMusic()
    {
        string[] sources = { "MenuMusic", "LevelMusic", "PillarSound", "DeathSound" };
        // Either sound button toggles all four sources and both button sprites together.
        Do("SoundButton Sound");
        Assert.Equal("mute", s["SoundButton"].GetComponent<Image>().sprite.name);
        Assert.Equal("mute", s["SoundButton2"].GetComponent<Image>().sprite.name);
        Assert.All(sources, n => Assert.True(s[n].GetComponent<AudioSource>().mute));
        Do("SoundButton2 Sound");
        Assert.Equal("unmute", s["SoundButton"].GetComponent<Image>().sprite.name);
        Assert.All(sources, n => Assert.False(s[n].GetComponent<AudioSource>().mute));

        StartLevel("0-1");
        Assert.True(s["LevelMusic"].GetComponent<AudioSource>().isPlaying);
        Assert.False(s["MenuMusic"].GetComponent<AudioSource>().isPlaying);
        // After Back the level music keeps playing for at least 0.9 s and the menu music takes
        // over before 1.1 s.
        Do("Player Back", "wait 0.9");
        Assert.True(s["LevelMusic"].GetComponent<AudioSource>().isPlaying);
        Do("wait 0.2");
        Assert.True(s["MenuMusic"].GetComponent<AudioSource>().isPlaying);
        Assert.False(s["LevelMusic"].GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void LevelSelectionShowsTheSavedProgress()
    {
        Do("Managers Play");
        // On a wiped save the first level of every world is pressable, even world 3's, but level 2
        // is not.
        Assert.True(Pressable("Button0-1"));
        Assert.True(Pressable("Button3-1"));
        Assert.False(Pressable("Button0-2"));
        Assert.Equal("Level 2", Text("Label0-2"));
        // The world counter is open levels over 25, so saving "1" below raises world 0 to 2/25.
        Assert.Equal("1/25", Text("World0Text"));
        Assert.Equal("0/25", Text("World1Text"));
        Assert.True(s["World1Lock"].activeSelf);
        Assert.False(s["World0Lock"].activeSelf);

        PlayerPrefs.SetInt("1", 0);
        Start(freshSave: false);
        Do("Managers Play");
        Assert.Equal("2/25", Text("World0Text"));
        Assert.True(Pressable("Button0-2"));
    }

    [Fact]
    public void WorldsOpenOnlyWhenUnlocked()
    {
        // Keys w1 and w2 open worlds 1 and 2; world 3 stays locked.
        PlayerPrefs.SetInt("w1", 0);
        PlayerPrefs.SetInt("w2", 0);
        // Picking a locked world shows a message for about a second and leaves world 0's levels in
        // view.
        Do("Managers Play", "World3 SelectWorld 3");
        Assert.True(Shown("WorldMsg"));
        Assert.Equal("Finish previous World first", Text("WorldMsg"));
        Assert.True(Shown("Levels0"));
        Assert.False(Shown("Levels3"));
        Do("wait 1.1");
        Assert.False(Shown("WorldMsg"));

        Do("World1 SelectWorld 1");
        Assert.True(Shown("Levels1") && Shown("Ts1") && Shown("InGame1"));
        Assert.False(Shown("Levels0") || Shown("Ts0") || Shown("InGame0"));
        Do("World2 SelectWorld 2");
        // The level buttons' animators are switched on one by one: none at the switch, one to five
        // after 0.5 s, all 25 by 5.5 s.
        Animator[] animators = s["InGame2"].GetComponentsInChildren<Animator>();
        Assert.Equal(25, animators.Length);
        Assert.All(animators, a => Assert.False(a.enabled));
        Do("wait 0.5");
        Assert.InRange(animators.Count(a => a.enabled), 1, 5);
        Do("wait 5");
        Assert.All(animators, a => Assert.True(a.enabled));

        LevelInfo open = s["World1"].GetComponent<LevelInfo>(), locked = s["World3"].GetComponent<LevelInfo>();
        Assert.False(open.locker);
        Assert.True(locked.locker);
        // Locked worlds are tinted with red at 96/255; open ones keep full red.
        Assert.Equal(96f / 255f, s["World3"].GetComponent<Image>().color.r);
        Assert.Equal(1f, s["World1"].GetComponent<Image>().color.r);
    }

    [Fact]
    public void StartingALevelPutsCameraAndPlayerOnItAndStartsTheCountdown()
    {
        PlayerPrefs.SetInt("1", 0);
        Do("Managers Play", "Button0-2 aStartt");
        // Pressing the button moves camera and player at once, before the start delay.
        Assert.Equal(X("Level0-2"), X("MainCamera"));
        Assert.Equal(X("Spawn0-2"), X("Player"));
        Assert.False(Shown("LevelSelection"));
        Do("wait 0.9");
        Assert.False(Player.gameStart);
        Assert.Equal("0 / 3", Text("Pillars"));
        Do("wait 0.5");
        Assert.True(Player.gameStart);
        // Level 2's 41 s countdown starts with gameStart, so after about 1.4 s it reads between
        // 40.5 and 41.
        Assert.InRange(Player.timer, 40.5f, 41f);
    }

    [Fact]
    public void PillarsCountOnceAfterAStandAndAllOpenTheNextLevel()
    {
        StartLevel2();
        // A 0.1 s stand does not count; the same stand reaching 0.2 s does, on exit.
        Do("enter Block0-2", "stay Block0-2", "wait 0.1");
        Assert.Equal("0 / 3", Text("Pillars"));
        Do("wait 0.1", "exit Block0-2");
        Assert.Equal("1 / 3", Text("Pillars"));
        // Landing on a counted pillar again leaves the count at 1, and the 0.1 s stand on Dis0-2
        // adds nothing either.
        Land("Block0-2");
        Do("enter Dis0-2", "stay Dis0-2", "wait 0.1", "exit Dis0-2", "wait 0.2");
        Assert.Equal("1 / 3", Text("Pillars"));

        // While standing on the moving pillar the player is its child, so it carries the player;
        // exit clears the parent.
        Do("enter MoveB0-2", "stay MoveB0-2");
        Assert.Same(s["MoveB0-2"].transform, s["Player"].transform.parent);
        Do("wait 0.3", "exit MoveB0-2");
        Assert.Null(s["Player"].transform.parent);
        Assert.Equal("2 / 3", Text("Pillars"));

        // Reaching the end with 2 of 3 pillars shows the message instead of completing.
        Do("enter End0-2", "stay End0-2", "wait 2.1");
        Assert.False(Shown("LevelCompleted"));
        Assert.True(Shown("Msg"));
        Assert.Equal("PLEASE JUMP ON ALL PILLARS", Text("Msg"));
        Land("Dis0-2");
        Do("wait 0.1", "stay End0-2");
        Assert.True(Shown("LevelCompleted"));
        // Completing 0-2 saves key "2" as 0, which opens the next level.
        Assert.Equal(0, PlayerPrefs.GetInt("2"));
    }

    [Fact]
    public void TheLastLevelOfAWorldOpensTheNextWorld()
    {
        // Completing 0-25, the last of world 0, opens world 1 with its first level counted.
        PlayerPrefs.SetInt("24", 0);
        StartLevel("0-25");
        Land("Block0-25");
        Land("Dis0-25");
        Land("MoveB0-25");
        Do("stay End0-25", "Player Back", "Managers Play", "World1 SelectWorld 1");
        Assert.True(Shown("Levels1"));
        Assert.Equal("1/25", Text("World1Text"));
    }

    [Fact]
    public void DeathsCostASavedLifeAndTheLastShowsTheLosePanel()
    {
        StartLevel2();
        // Letting the 41 s run out is a death: Time up, no continue offered, and one saved life
        // gone, 10 to 9.
        Do("wait 41");
        Assert.True(Shown("TimeFinish"));
        Assert.Equal("Time up !", Text("TimeFinishText"));
        Assert.False(Shown("ConAfterEnd"));
        Assert.Equal(9, PlayerPrefs.GetInt("Lives"));

        // Hiding the panel and restarting through MainCamera, then a short wait, is the retry
        // sequence reused below.
        Do("TimeFinish SetActive false; MainCamera Restart", "wait 0.1");
        Land("Block0-2");
        // A death pillar, unlike the timeout, offers the continue button; lives go 9 to 8.
        Do("enter Dead0-2");
        Assert.Equal("You lost !", Text("TimeFinishText"));
        Assert.True(Shown("ConAfterEnd"));
        Assert.Equal("8", Text("LivesInGame"));

        Do("TimeFinish SetActive false; MainCamera Restart", "wait 0.1");
        // With one life left, the next death shows the lose panel instead and saves 0 lives.
        Game.Lives = 1;
        Do("enter Kill0-2");
        Assert.True(Shown("LosePanel"));
        Assert.False(Shown("TimeFinish"));
        Assert.Equal(0, PlayerPrefs.GetInt("Lives"));
    }

    [Fact]
    public void ADeathOnTheTutorialRestartsAtNoCost()
    {
        // Level 0-1 is the tutorial: a death there costs no life, respawns at the spawn and resets
        // the pillar count.
        StartLevel("0-1");
        Land("Block0-1");
        Do("enter Dead0-1");
        Assert.False(Shown("TimeFinish"));
        Assert.Equal(10, Game.Lives);
        Assert.Equal(X("Spawn0-1"), X("Player"));
        Assert.Equal("0 / 3", Text("Pillars"));
    }

    [Fact]
    public void RetryLetsThePillarsCountAgain()
    {
        StartLevel2();
        Land("Block0-2");
        Land("Dis0-2");
        // After a retry the pillar count and the 41 s countdown start over, so the same pillars
        // count again.
        Do("wait 5", "enter Dead0-2", "TimeFinish SetActive false; MainCamera Restart", "wait 0.1");
        Assert.Equal("0 / 3", Text("Pillars"));
        Assert.InRange(Player.timer, 40.5f, 41f);
        Land("Block0-2");
        Land("Dis0-2");
        Land("MoveB0-2");
        Assert.Equal("3 / 3", Text("Pillars"));
        Do("stay End0-2");
        Assert.True(Shown("LevelCompleted"));

        // A retry after completing the level also lets it complete a second time.
        Do("LevelCompleted SetActive false; MainCamera Restart", "wait 0.1");
        Land("Block0-2");
        Land("Dis0-2");
        Land("MoveB0-2");
        Do("stay End0-2");
        Assert.True(Shown("LevelCompleted"));
    }

    [Fact]
    public void PauseStopsTheCountdownOnlyDuringPlay()
    {
        StartLevel2();
        Do("Player Pause");
        Assert.True(Shown("PausePanel"));
        // While paused the countdown holds its value; after resume it falls again.
        float timer = Player.timer;
        Do("wait 1");
        Assert.Equal(timer, Player.timer);
        Do("PausePanel SetActive false; Player Resume", "wait 1");
        Assert.True(Player.timer < timer);

        // The "pause" line opens the panel during play, but not once Back has left the level.
        Do("pause");
        Assert.True(Shown("PausePanel"));
        Do("PausePanel SetActive false; Player Resume", "Player Back", "pause");
        Assert.False(s["PausePanel"].activeSelf);
    }

    [Fact]
    public void BackReturnsToTheMenuAndBackOutliversRefillsTheSavedLives()
    {
        StartLevel2();
        // Back clears the game UI and every end panel, and play stops.
        Do("enter Dead0-2", "Player Back");
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("GameUI") || s["TimeFinish"].activeSelf || Shown("LosePanel"));
        Assert.False(Player.gameStart);

        // BackOutlivers refills lives to 10 and saves it, since a restart on the same save still
        // shows 10 after the lost life.
        Do("Player BackOutlivers");
        Assert.Equal("10", Text("Lives"));
        Start(freshSave: false);
        Assert.Equal("10", Text("Lives"));
    }

    [Fact]
    public void TheTutorialFollowsTheFirstPillarAndTheEnd()
    {
        StartLevel("0-1");
        Assert.True(Shown("Tutorial"));
        // The tutorial text and first arrow appear within 3 s, and the second arrow replaces the
        // first 2 s later.
        Do("wait 3");
        Assert.Equal("Drag on the player to aim on the pillar", Text("Tutorial"));
        Assert.True(Shown("Arrow1"));
        Do("wait 2");
        Assert.True(Shown("Arrow2") && !Shown("Arrow1"));
        // The first counted pillar moves the tutorial on to the end-of-level step.
        Land("Block0-1");
        Assert.True(Shown("Arrow3") && !Shown("Arrow2"));
        Assert.Equal("Now jump to the end to finish this level", Text("Tutorial"));
        Do("enter End0-1", "wait 0.1");
        Assert.False(Shown("Arrow3") || Shown("Tutorial"));
        // The tutorial level shows no countdown.
        Assert.Equal("", Text("Timer"));

        Do("Player Back");
        StartLevel("0-1");
        Do("wait 3");
        Assert.True(Shown("Arrow1"));
        // StopTut hides the tutorial and its arrows at once.
        Do("Player StopTut");
        Assert.False(Shown("Arrow1") || Shown("Tutorial"));
    }

    [Fact]
    public void TheInterstitialShowsOnEveryFourthStartUnlessAdsAreOff()
    {
        bool[] shown = new bool[8];
        // Each pass restarts on the same save, so the start count carries over: the interstitial
        // shows on starts 4 and 8.
        for (int i = 0; i < 8; i++)
        {
            if (i > 0) Start(freshSave: false);
            shown[i] = s["Managers"].GetComponent<GoogleAdsManager>().interstitial.Shown;
        }
        Assert.Equal(new[] { false, false, false, true, false, false, false, true }, shown);

        // With showAds at 0 no start shows it, including the fourth.
        PlayerPrefs.SetInt("showAds", 0);
        for (int i = 0; i < 4; i++)
        {
            Start(freshSave: false);
            Assert.False(s["Managers"].GetComponent<GoogleAdsManager>().interstitial.Shown);
        }
    }

    [Fact]
    public void RewardedVideosInALevelRefillTheLivesOrContinue()
    {
        StartLevel2();
        Land("Block0-2");
        float timer = Player.timer;
        // Watching the continue video disables its button until it ends, about 3 s later.
        Do("enter Dead0-2", "ConAfterEnd ShowRWDCntnu; TimeFinish SetActive false");
        Assert.False(Pressable("ConAfterEnd"));
        Do("wait 3.1");
        Assert.True(Pressable("ConAfterEnd"));
        // The continue puts the player back on the last counted pillar, keeps the count and
        // resumes play, with the timer 9 to 10 s above its value before the death.
        Assert.Equal(X("Block0-2"), X("Player"));
        Assert.True(Player.gameStart);
        Assert.InRange(Player.timer, timer + 9, timer + 10);
        Assert.Equal("1 / 3", Text("Pillars"));

        Game.Lives = 1;
        // The refill video on the lose panel sets lives to 10 in both labels and restarts the
        // level, resetting pillars.
        Do("enter Kill0-2", "LosePanel SetActive false; Managers ShowRWD", "wait 3.1");
        Assert.Equal("10", Text("Lives"));
        Assert.Equal("10", Text("LivesInGame"));
        Assert.Equal("0 / 3", Text("Pillars"));
        Assert.True(Player.gameStart);

        Do("enter Dead0-2", "Managers ShowRWDCntnu; TimeFinish SetActive false", "wait 0.1");
        Assert.True(Player.gameStart);
        // Three videos watched in this test leave 7 of 10.
        Assert.Equal("Ads Left : 7", Text("AdsLeftInGame"));
    }

    [Fact]
    public void FreeVideosRunOutIntoAFourHourWait()
    {
        // Starting with two videos left, each one uses a video: 2 to 1 to 0, at which point the
        // button is disabled.
        PlayerPrefs.SetInt("adsCount", 2);
        Start(freshSave: false);
        Do("VideoMenu ShowROG");
        Assert.False(Pressable("VideoMenu"));
        Do("wait 3.1");
        Assert.True(Pressable("VideoMenu"));
        Assert.Equal("10", Text("Lives"));
        Assert.Equal("Ads Left : 1", Text("AdsLeft"));
        Do("VideoMenu ShowROG", "wait 3.1");
        Assert.Equal("Ads Left : 0", Text("AdsLeft"));
        Assert.False(Pressable("AdButton"));

        Start(freshSave: false);
        // A restart at zero shows a countdown of about four hours instead of a count.
        Assert.StartsWith("03:59:5", Text("AdsLeft"));
        Assert.False(Pressable("AdButton"));

        // Saving a time four hours minus one second ago lets the wait end during the 1.5 s below,
        // which resets the count to 9 and the lives to 5.
        PlayerPrefs.SetString("oldTime", DateTime.Now.AddHours(-4).AddSeconds(1).ToString());
        Start(freshSave: false);
        Do("wait 1.5");
        Assert.Equal("Ads Left : 9", Text("AdsLeft"));
        Assert.True(Pressable("AdButton"));
        Assert.Equal(5, Game.Lives);
        Assert.Equal(5, PlayerPrefs.GetInt("Lives"));
        Assert.Equal("5", Text("Lives"));
    }

    [Fact]
    public void AdMessagesShowInRedAndUnlockWipesTheSave()
    {
        // Ad messages show in red and hide within 2.1 s.
        Do("Managers Msg Saved");
        Assert.True(Shown("AdMsg"));
        Assert.Equal("Saved", Text("AdMsg"));
        Assert.Equal(Color.red, s["AdMsg"].GetComponent<Text>().color);
        Do("wait 2.1");
        Assert.False(Shown("AdMsg"));

        // Unlock deletes the saved lives and saves key "49" as 0.
        Do("Managers Unlock");
        Assert.False(PlayerPrefs.HasKey("Lives"));
        Assert.True(PlayerPrefs.HasKey("49"));
        Assert.Equal(0, PlayerPrefs.GetInt("49"));
    }

    [Fact]
    public void TheCameraFollowsThePlayerBetweenTheStopsUntilDeath()
    {
        StartLevel2();
        Land("Block0-2");
        // Landing on a pillar moves the camera to the pillar's x.
        Assert.Equal(X("Block0-2"), X("MainCamera"));
        Do("enter End0-2", "wait 0.1");
        // The camera's x stays between StopA and StopB: at the end it stops at StopB, and with the
        // player 30 left of StopA it stops at StopA.
        Assert.Equal(X("StopB0-2"), X("MainCamera"));
        s["Player"].transform.position = new Vector3(X("StopA0-2") - 30, 0, 0);
        Do("wait 0.1");
        Assert.Equal(X("StopA0-2"), X("MainCamera"));
        // After a death the camera stays where it was.
        Do("enter Dead0-2", "wait 0.1");
        Assert.Equal(X("StopA0-2"), X("MainCamera"));
    }
}
