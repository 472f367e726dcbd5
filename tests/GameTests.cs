/*
 * Drives the game through the engine's frame loop. Each test gets a fresh boot of the scenes,
 * places objects with Put, advances time with Run, and then checks component state, UI text, the
 * last sound played and which panels are open. The constructor resets all shared static state
 * before Boot loads the scenes: the proxy, a new temporary save folder, the screen size and the
 * random seed. Frame counts in the tests act as timings. Online(false) points HTTP at a port where
 * no server is started, which is how offline cases are made.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// The engine's state is static: the tests of this one class run one at a time, each on a new boot
// of the example's scenes, with the leaderboard stand-in as the proxy for the game's addresses.
public class GameTests
{
    /// <summary>
    /// A static constructor runs once for the class, so every test shares this one server; its port
    /// must match the one Online(true) selects.
    /// </summary>
    static GameTests() => Server.Start(18080);

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test; Boot comes last
    /// so the loaded scenes see the new save folder, screen size and seed.
    /// </summary>
    public GameTests()
    {
        Online(true);
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Screen.width = 1080;
        Screen.height = 1920;
        // A fixed seed makes random placement repeat across runs, which the position-based tests
        // depend on.
        Random.InitState(0);
        Scenes.Register();
        Boot();
    }

    static GameManager Manager => Find<GameManager>("GameManager");
    static Character Player => Find<Character>("Player");
    /// <summary>
    /// Follows the per-test temporary folder, so a save never carries over from another test.
    /// </summary>
    static string SavePath => Application.persistentDataPath + "/save.sav";

    /// <summary>
    /// Passing true routes requests to port 18080, where the server listens; false routes them to
    /// 18081, where nothing is started, so they fail.
    /// </summary>
    static void Online(bool up) => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + (up ? 18080 : 18081));

    /// <summary>
    /// Reset clears the previous boot's objects. Two frames let scene 0 hand over to scene 1, which
    /// is the active scene the first test expects.
    /// </summary>
    static void Boot()
    {
        Engine.Reset();
        SceneManager.LoadScene(0);
        Run(2);
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// GameObject.Find returns null for a missing object, so this throws instead of returning null;
    /// tests that expect absence call GameObject.Find directly.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    static void Put(string name, float x, float y) => GameObject.Find(name).transform.position = new Vector2(x, y);

    static Vector3 At(string name) => GameObject.Find(name).transform.position;

    /// <summary>
    /// Keeps the order of Scenes.panels and only the panels present under Canvas, so a test can
    /// assert exactly which panels are open.
    /// </summary>
    static string[] Panels() => Scenes.panels.Where(name => GameObject.Find("Canvas/" + name) != null).ToArray();

    [Fact]
    public void StartOpensGameSceneOnlineWithMenuMusic()
    {
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Manager.online);
        Assert.Equal("menu", Manager.musicSource.clip.name);
        Assert.Equal("x 0", Find<Text>("Canvas/SafeArea/Gold").text);
    }

    /// <summary>
    /// Unlocks skin 2 and makes it active. The reload test then expects locks of false, true,
    /// false: skin 0 starts unlocked and skin 1 stays locked.
    /// </summary>
    static void SaveSample(GameManager manager)
    {
        manager.gold = 7;
        manager.playerName = "Ann";
        manager.nextAdClaim = new DateTime(2027, 1, 2);
        manager.skins[2].GetComponent<Skin>().locked = false;
        manager.activeSkin = manager.skins[2];
        manager.SaveGame();
    }

    [Fact]
    public void SavedGameComesBackOnNextStart()
    {
        SaveSample(Manager);
        // The save folder is not reset here, so the new boot reads the file that was just written.
        Boot();
        GameManager manager = Manager;
        Assert.Equal((7, "Ann", new DateTime(2027, 1, 2)), (manager.gold, manager.playerName, manager.nextAdClaim));
        Assert.Equal(new[] { false, true, false }, manager.skins.Select(s => s.GetComponent<Skin>().locked));
        Assert.Same(manager.skins[2], manager.activeSkin);
        Assert.Equal("x 7", Find<Text>("Canvas/SafeArea/Gold").text);
    }

    [Fact]
    public void ResetSaveRelocksSkinsAndDeletesFile()
    {
        GameManager manager = Manager;
        SaveSample(manager);
        manager.ResetSave();
        // One frame passes before the gold text is checked.
        Run(1);
        Assert.Equal(0, manager.gold);
        // Reset relocks every skin except skin 0 and falls back to skin 0 as the active one.
        Assert.Equal(new[] { false, true, true }, manager.skins.Select(s => s.GetComponent<Skin>().locked));
        Assert.Same(manager.skins[0], manager.activeSkin);
        Assert.False(File.Exists(SavePath));
        Assert.Equal("x 0", Find<Text>("Canvas/SafeArea/Gold").text);
    }

    [Fact]
    public void SteeringPushesFlipsAndStartsLiftAndGameMusic()
    {
        // Holding D for one frame gives an x velocity of 50 × 0.02 × 0.02 = 0.02, flips the sprite
        // and starts the lift at gravity scale 0.9.
        Input.held.Add(KeyCode.D);
        Run(1);
        Input.held.Clear();
        Rigidbody2D body = Player.GetComponent<Rigidbody2D>();
        Assert.Equal(50f * 0.02f * 0.02f, body.velocity.x, 5);
        Assert.True(Player.GetComponent<SpriteRenderer>().flipX);
        Assert.True(Player.started);
        Assert.Equal(0.9f, body.gravityScale);
        // One frame of left input brings the 0.02 rightward velocity back to 0 and unflips the
        // sprite.
        GameObject.Find("Player").SendMessage("SetMoveLeft", true);
        Run(1);
        Player.SetMoveLeft(false);
        Assert.Equal(0f, body.velocity.x, 5);
        Assert.False(Player.GetComponent<SpriteRenderer>().flipX);
        // A music volume under 1 shows the menu track fading; 750 frames later the game track is
        // playing.
        Assert.True(Manager.musicSource.volume < 1f);
        Run(750);
        Assert.Equal("game", Manager.musicSource.clip.name);
    }

    [Fact]
    public void HeightTextScoreAndCameraFollowPlayer()
    {
        // At height 3 the text shows one decimal place, "3.0". The camera sits at y 5, which is 2
        // above the player. The background offset is 0.5 plus the camera's y divided by 300.
        Put("Player", 0f, 3f);
        Run(1);
        Assert.Equal("3.0", Find<Text>("Canvas/SafeArea/Heigth").text);
        Assert.Equal(3f, Manager.lastScore);
        Assert.Equal(5f, Camera.main.transform.position.y);
        Assert.Equal(0.5f + 5f / 300f, GameObject.Find("Camera/Background").GetComponent<Renderer>().material.mainTextureOffset.y);
    }

    /// <summary>
    /// Each row gives width, height, expected orthographic size and border x. For example, 1080 ×
    /// 2160 expects size 5.5 with borders at ±2.5625; a reboot is needed for a new screen size to
    /// take effect.
    /// </summary>
    [Theory]
    [InlineData(1080, 2160, 5.5f, 2.5625f)]
    [InlineData(1000, 3000, 6f, 2.5f)]
    [InlineData(1000, 1000, 4f, 2.75f)]
    public void CameraFitsScreenRatio(int width, int height, float size, float border)
    {
        Screen.width = width;
        Screen.height = height;
        Boot();
        Assert.Equal(size, Camera.main.orthographicSize, 4);
        Assert.Equal(-border, At("Camera/LBorder").x, 4);
        Assert.Equal(border, At("Camera/RBorder").x, 4);
    }

    [Fact]
    public void CoinAddsGoldWithSound()
    {
        // Moving onto the coin adds one gold and plays the coin sound; exactly one live object
        // named Coin is left afterwards.
        Put("Player", 0.9f, 0f);
        Run(1);
        Assert.Equal(1, Manager.gold);
        Assert.Equal("x 1", Find<Text>("Canvas/SafeArea/Gold").text);
        Assert.Equal("coin", Manager.sfxSource.lastPlayed.name);
        Assert.Single(Engine.Live(), g => g.name == "Coin");
    }

    [Fact]
    public void PickUpGivesBalloonOfItsColour()
    {
        // The second balloon gives count 2, mass 2, gravity scale 0.88 and an upward velocity of
        // 2. It is red (r 1, g 0) on layer 8, and the next balloon goes on layer 9.
        Put("Player", 2.2f, -0.3f);
        Run(1);
        Character player = Player;
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        Balloon added = player.GetComponentsInChildren<Balloon>().Last();
        Assert.Equal((2, 2f, 0.88f, 2f), (player.balloonCount, body.mass, body.gravityScale, body.velocity.y));
        Assert.Equal((8, 1f, 0f), (added.gameObject.layer, added.GetComponent<SpriteRenderer>().color.r, added.GetComponent<SpriteRenderer>().color.g));
        Assert.Null(GameObject.Find("BalloonPickUp"));
        player.AddBalloon();
        Assert.Equal(3, player.balloonCount);
        Assert.Equal(9, player.GetComponentsInChildren<Balloon>().Last().gameObject.layer);
    }

    [Fact]
    public void HazardPopsPickUpWithoutBalloon()
    {
        // A hazard reaching the pickup first pops it with the pop sound, and the player keeps a
        // single balloon.
        Put("Enemy", 2.2f, 0.5f);
        Run(1);
        Assert.Null(GameObject.Find("BalloonPickUp"));
        Assert.Equal(1, Player.balloonCount);
        Assert.Equal("pop", Manager.sfxSource.lastPlayed.name);
    }

    [Fact]
    public void BalloonDrawsStringAndLosingLastOneLoses()
    {
        // The string runs from y 0.7 (z 0.5) down to y 0. An enemy at the only balloon's spot
        // takes the count to 0, removes every Balloon and ends the run with the fall sound.
        LineRenderer line = Find<LineRenderer>("Player/Balloon");
        Assert.Equal((0.7f, 0.5f), (line.GetPosition(0).y, line.GetPosition(0).z));
        Assert.Equal(0f, line.GetPosition(1).y);
        Put("Enemy", 0f, 1.7f);
        Run(1);
        Assert.Equal(0, Player.balloonCount);
        Assert.False(Player.alive);
        Assert.Empty(Player.GetComponentsInChildren<Balloon>());
        Assert.Equal("fall", Manager.sfxSource.lastPlayed.name);
    }

    [Fact]
    public void EnemyTouchingPlayerFreesBalloonsAndLoses()
    {
        // Contact takes two frames. The balloon's joint is then disabled and the player's mass
        // returns to 1, while the string's lower end drops to y -0.5.
        Put("Enemy", 0.5f, 0f);
        Run(2);
        Assert.False(Player.alive);
        Assert.False(Find<SpringJoint2D>("Player/Balloon").enabled);
        Assert.Equal(1f, Player.GetComponent<Rigidbody2D>().mass);
        LineRenderer line = Find<LineRenderer>("Player/Balloon");
        Assert.Equal((0.7f, -0.5f), (line.GetPosition(0).y, line.GetPosition(1).y));
    }

    [Fact]
    public void EnemiesSnapToSideEdgesFacingInwardWithSound()
    {
        // The scene's enemy sits on the right border with x scale -1. A copy placed on the left
        // side with scale 1 snaps to the left border keeping scale 1, so both face inward, and the
        // enemy sound plays.
        GameObject enemy = GameObject.Find("Enemy");
        Assert.Equal((At("Camera/RBorder").x, -1f), (enemy.transform.position.x, enemy.transform.localScale.x));
        GameObject spawned = Object.Instantiate(enemy, new Vector3(-1f, 5f, 0f), Quaternion.identity);
        spawned.transform.localScale = new Vector3(1f, 1f, 1f);
        Run(1);
        Assert.Equal((At("Camera/LBorder").x, 1f), (spawned.transform.position.x, spawned.transform.localScale.x));
        Assert.Equal("enemy", Manager.sfxSource.lastPlayed.name);
    }

    [Fact]
    public void BirdWarnsAtEdgeTrackingCameraThenDivesAndLeaves()
    {
        GameObject bird = GameObject.Find("Bird");
        Transform sign = GameObject.Find("DangerSign").transform;
        float direction = bird.transform.localScale.x;
        // The sign sits 0.1 inside the border on the side the bird comes from. The bird waits 2
        // units further out and 2.5 above the sign.
        float edge = direction < 0 ? At("Camera/RBorder").x - 0.1f : At("Camera/LBorder").x + 0.1f;
        Assert.Equal((edge, sign.position.x - 2f * direction, sign.position.y + 2.5f), (sign.position.x, bird.transform.position.x, bird.transform.position.y));
        float height = sign.position.y;
        Put("Player", 0f, 1f);
        Run(1);
        // Raising the player by 1 raises the sign by 1 too, so the sign tracks the camera.
        Assert.Equal(height + 1f, sign.position.y, 4);
        Run(85);
        Vector3 before = bird.transform.position;
        Run(1);
        // Once diving, the bird moves 0.06 inward and 0.06 down each frame, and the sign is
        // removed; 420 frames later the bird is gone.
        Assert.Equal(before.x + 0.06f * direction, bird.transform.position.x, 4);
        Assert.Equal(before.y - 0.06f, bird.transform.position.y, 4);
        Assert.Null(GameObject.Find("DangerSign"));
        Run(420);
        Assert.Null(GameObject.Find("Bird"));
    }

    /// <summary>
    /// Offline always leads to NoInternet. Online with continue allowed leads to LoseContinue.
    /// Otherwise an empty name, and also one of the listed non-empty names, opens EnterName, while
    /// another name opens Leaderboards.
    /// </summary>
    [Theory]
    [InlineData(true, true, "Ann", "LoseContinue")]
    [InlineData(true, false, "", "EnterName")]
    [InlineData(true, false, "Sanchez", "EnterName")]
    [InlineData(true, false, "Ann", "Leaderboards")]
    [InlineData(false, true, "Ann", "NoInternet")]
    public void LoseSavesThenShowsPanelAfterTwoSeconds(bool online, bool canContinue, string name, string panel)
    {
        Manager.online = online;
        Manager.canContinue = canContinue;
        Manager.playerName = name;
        Player.RemoveBalloon();
        // Losing writes the save at once, before any frame runs.
        Assert.True(File.Exists(SavePath));
        Assert.Equal("fall", Manager.sfxSource.lastPlayed.name);
        // No panel is open at frame 95, and one is open by frame 105.
        Run(95);
        Assert.Empty(Panels());
        Run(10);
        Assert.Equal(new[] { panel }, Panels());
    }

    [Fact]
    public void ContinueRestartsAtLastHeightOnMovedGround()
    {
        // One frame records height 5. After losing and waiting 101 frames, continuing uses up
        // canContinue, puts the player back at (0, 5), moves the ground to y 4 and removes
        // Ground/Start.
        Put("Player", 0f, 5f);
        Run(1);
        Player.RemoveBalloon();
        Run(101);
        Player.ContinueLevel();
        Run(1);
        Assert.False(Manager.canContinue);
        Assert.Equal((0f, 5f), (At("Player").x, At("Player").y));
        Assert.Equal(4f, At("Ground").y);
        Assert.Null(GameObject.Find("Ground/Start"));
    }

    [Fact]
    public void RestartPauseUnpauseAndQuit()
    {
        Character first = Player;
        Manager.canContinue = false;
        // Restarting builds a new Character and sets canContinue back to true.
        first.RestartLevel();
        Run(1);
        Assert.NotSame(first, Player);
        Assert.True(Manager.canContinue);
        CameraManager cameraManager = Find<CameraManager>("Camera");
        cameraManager.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { "Pause" }, Panels());
        cameraManager.UnpauseGame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Panels());
        cameraManager.PauseGame();
        Manager.canContinue = false;
        cameraManager.QuitLevel();
        // Quitting restores time scale 1 and canContinue at once; the Pause panel is gone only
        // after the next frame.
        Assert.Equal((1f, true), (Time.timeScale, Manager.canContinue));
        Run(1);
        Assert.Null(GameObject.Find("Canvas/Pause"));
    }

    [Fact]
    public void SoundVolumesAndButton()
    {
        // SendMessage reaches the volume setters by name, and the values are applied unchanged.
        GameObject.Find("GameManager").SendMessage("SetMusicVolume", 0.5f);
        GameObject.Find("GameManager").SendMessage("SetSFXVolume", 0.3f);
        Player.PlayButtonSound();
        Assert.Equal((0.5f, 0.3f, "button"), (Manager.musicSource.volume, Manager.sfxSource.volume, Manager.sfxSource.lastPlayed.name));
    }

    [Fact]
    public void InternetCheckClearsOnlineWhenServerIsDown()
    {
        Online(false);
        // The failed check clears online only after a frame has run.
        Manager.CheckInternet();
        Run(1);
        Assert.False(Manager.online);
    }

    [Fact]
    public void LeaderboardsPostLoadAndParse()
    {
        CustomHighscores daily = CustomHighscores.GetDailyLeaderboard();
        Assert.Same(Find<CustomHighscores>("Weekly"), CustomHighscores.GetWeeklyLeaderboard());
        Assert.Same(Find<CustomHighscores>("Alltime"), CustomHighscores.GetAlltimeLeaderboard());
        // Two frames let the posted score and the reload finish. The player name is cut at '#',
        // and a row "x" parses as zeros with a null name.
        daily.TestScorePort();
        daily.AddScore("b c", 30, 2, "Bob Ray#x");
        Run(2);
        Assert.Equal(new[] { ("b c", 30, 2, "Bob Ray"), ("x", 0, 0, null), ("tomasTest", 23, 3, "TomasN") },
            daily.scores.Select(s => (s.playerID, s.score, s.skin, s.playerName)));
        var loaded = daily.scores;
        Online(false);
        // Offline, downloading stays true until the next frame; the failed load then keeps the
        // same scores list instance.
        daily.LoadScores();
        Assert.True(daily.downloading);
        Run(1);
        Assert.False(daily.downloading);
        Assert.Same(loaded, daily.scores);
        Object.Destroy(GameObject.Find("Weekly"));
        Run(1);
        // Destroying the Weekly object makes its getter return null after one frame.
        Assert.Null(CustomHighscores.GetWeeklyLeaderboard());
    }

    [Fact]
    public void DeleterRemovesWhatLeavesBottomAndBackItemsDrift()
    {
        // A coin moved to y -8 is removed within 10 frames, leaving a single live Coin.
        Put("Coin", 0f, -8f);
        BackItem item = Find<BackItem>("BackItem");
        float x = item.transform.position.x;
        Run(10);
        Assert.Single(Engine.Live(), g => g.name == "Coin");
        Assert.InRange(item.speed, -0.2f, 0.2f);
        // The back item drifts by speed × 0.2 over 10 frames, so 0.02 × speed per frame, with
        // speed within ±0.2 and z fixed at 6.
        Assert.Equal(x + item.speed * 0.2f, item.transform.position.x, 4);
        Assert.Equal(6f, item.transform.position.z);
    }
}
