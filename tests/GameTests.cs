/*
 * Drives the game scene frame by frame through Engine and checks screens, music, spawning, combat,
 * saving and screenshots. xUnit builds a new GameTests for each test, so the constructor gives
 * each test an empty temp directory as both persistent data path and current directory and then
 * relaunches the scene. Parallel runs are disabled because GameManager.Instance, Input.touches and
 * Engine are static and shared. The property helpers look objects up by name on every read, so
 * they always see the scene of the latest Launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of shared/DESIGN.md, then the rules they rest on, on the example's scene.</summary>
public class GameTests
{
    /// <summary>
    /// Read on each use, so after Launch swaps the singleton every helper below sees the new
    /// manager.
    /// </summary>
    static GameManager Gm => GameManager.Instance;
    static AudioSource Music => Gm.GetComponent<AudioSource>();
    static Animator PlayerAnim => Find<Animator>("Player");
    /// <summary>
    /// Name of the last one-shot clip played by the Player's AudioSource, or null when none has
    /// played.
    /// </summary>
    static string Sound => Find<AudioSource>("Player").lastOneShot?.name;
    static string ScoreText => Find<Text>("Score").text;
    static Enemy[] Ships => Object.FindObjectsOfType<Enemy>();
    /// <summary>
    /// Counts live Bullet objects, which are the notes a touch fires.
    /// </summary>
    static int Notes => Object.FindObjectsOfType<Bullet>().Length;
    static float Alpha(string screen) => Find<CanvasGroup>(screen).alpha;

    public GameTests()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        Application.persistentDataPath = dir;
        // Also setting the current directory makes relative paths, such as the screenshot file
        // names, land in the per-test temp directory.
        Directory.SetCurrentDirectory(dir);
        Launch();
    }

    /// <summary>
    /// Instance is cleared before loading so the newly loaded manager becomes the singleton; a
    /// second manager made later is removed, as the launch test checks. The trailing Frame runs the
    /// scene's first update.
    /// </summary>
    static void Launch()
    {
        Engine.Reset();
        GameManager.Instance = null;
        Program.LoadScene();
        Engine.Frame();
    }

    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// 1.6 seconds covers the zoom-in: the start test sees the camera at size 5 and Menu false by
    /// then.
    /// </summary>
    static void Play()
    {
        Gm.StartGame();
        Engine.Run(1.6f);
    }

    /// <summary>
    /// Takes a flat list of x,y pairs: Touch(540, 1700, 100, 100) sets two touches, at (540, 1700)
    /// and (100, 100). An odd trailing value is dropped by the integer division.
    /// </summary>
    static void Touch(params float[] xy) => Input.touches = Enumerable.Range(0, xy.Length / 2).Select(i => new Touch { position = new Vector2(xy[2 * i], xy[2 * i + 1]) }).ToArray();

    /// <summary>
    /// Reads the private GameManager field named by prefab through reflection and clones it at z =
    /// 1; a name that is not such a field makes GetValue throw.
    /// </summary>
    static GameObject Spawn(string prefab, float x, float y)
    {
        GameObject original = (GameObject)typeof(GameManager).GetField(prefab, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Gm);
        return Object.Instantiate(original, new Vector3(x, y, 1), Quaternion.identity);
    }

    [Fact]
    public void LaunchShowsTheTitleWithTheSavedHiScoreAndTheMenuSong()
    {
        // Saved with the true flag so the relaunch below reads 42 back.
        ReadWriteSaveManager.Instance.SetData("hiscore", 42, true);
        Launch();
        Assert.Equal("HiScore: 42", Find<Text>("HiScore").text);
        Assert.Equal(("songMenu", "playing"), (Music.clip.name, Music.state));
        Assert.Equal("audioOn", Find<Image>("AudioIcon").sprite.name);
        Assert.Equal(new float[] { 1, 3, 5, 9, 8, 5 }, Gm.SpawnTime);
        // A second manager is destroyed after one frame, while the first stays; a destroyed Unity
        // object converts to false.
        GameObject copy = Object.Instantiate(Gm.gameObject, Vector3.zero, Quaternion.identity);
        Engine.Frame();
        Assert.False(copy);
        Assert.True(Gm);
    }

    [Fact]
    public void StartGameZoomsInThenShowsTheGameAndSpawns()
    {
        Gm.StartGame();
        Assert.Equal("songGame", Music.clip.name);
        Engine.Run(0.5f);
        // Halfway through, the camera is between its menu size of 3.5 and its game size of 5.
        Assert.InRange(Gm.cam.orthographicSize, 3.6f, 4.9f);
        Assert.True(Gm.Menu);
        Engine.Run(1.1f);
        Assert.Equal((5f, 0f, 1f), (Gm.cam.orthographicSize, Alpha("Title"), Alpha("Game")));
        Assert.False(Gm.Menu);
        Engine.Run(1.5f);
        Assert.NotEmpty(Ships);
    }

    [Fact]
    public void WavesSpeedUpEverySevenSecondsWithNormalShipsOnlyAndEndAfterDeath()
    {
        // The player's collider is off so no ship can end the run during the long wait.
        Find<CircleCollider2D>("Player").enabled = false;
        Play();
        Engine.Run(6.5f);
        // At 8.1 seconds in, exactly one speed-up has happened: speed 1.02 and the first spawn
        // time down from 1 to 1 - 1/30.
        Assert.Equal(1.02f, Gm.WaveSpeed, 4);
        Assert.Equal(1f - 1f / 30, Gm.SpawnTime[0], 4);
        Assert.All(Ships, s => Assert.Equal("Ship(Clone)", s.gameObject.name));
        Gm.Dead = true;
        Engine.Run(11f);
        // After death, the ship count stays the same over a further 11 seconds, so no new wave
        // spawns.
        int ships = Ships.Length;
        Engine.Run(11f);
        Assert.Equal(ships, Ships.Length);
    }

    [Fact]
    public void ShipsApproachTheCentreFacingTheirWayAndStandStillOnMenus()
    {
        Gm.Menu = false;
        // From (2, 4) the start distance is sqrt(20), about 4.47; after one second it must lie
        // between 2.97 and 3.77, so the speed is 0.7 to 1.5 units per second.
        GameObject ship = Spawn("enemy", 2, 4);
        Engine.Run(1);
        Assert.True(ship.GetComponent<SpriteRenderer>().flipX);
        float distance = ((Vector2)ship.transform.position).magnitude;
        Assert.InRange(distance, Math.Sqrt(20) - 1.5, Math.Sqrt(20) - 0.7);
        // Lower ships draw in front: sortingOrder is 20000 minus y times 100, truncated, so y = 3
        // gives 19700.
        Assert.Equal((int)(ship.transform.position.y * -100) + 20000, ship.GetComponent<SpriteRenderer>().sortingOrder);
        Gm.Menu = true;
        Engine.Run(1);
        // Exact equality holds because Menu freezes movement entirely.
        Assert.Equal(distance, ((Vector2)ship.transform.position).magnitude);
    }

    [Fact]
    public void ATouchFiresNotesUntilTheWallWithCooldownAndShake()
    {
        Play();
        Touch(540, 1700, 100, 100);
        Engine.Frame();
        // Two touches still fire only one note in a frame.
        Assert.Equal(1, Notes);
        Assert.StartsWith("shot", Sound);
        Engine.Run(0.05f);
        Assert.Equal(1, Notes);
        Assert.NotEqual(0, GameObject.Find("Main Camera").transform.position.x);
        Engine.Run(0.1f);
        // A second note appears between 0.05 and 0.15 seconds, which bounds the fire cooldown.
        Assert.Equal(2, Notes);
        Input.touches = new Touch[0];
        Engine.Run(1);
        // With no touch, all notes reach the wall and are removed within a second.
        Assert.Equal(0, Notes);
        Touch(540, 960);
        Engine.Run(0.2f);
        // A touch at this point fires no note.
        Assert.Equal(0, Notes);
    }

    [Fact]
    public void ANoteKillsAShipThatScoresAndIsRemoved()
    {
        Gm.Menu = false;
        GameObject ship = Spawn("enemy", 0, 3);
        Touch(540, 1700);
        Engine.Run(0.3f);
        // One kill is worth 10 points; the dying ship loses its collider at once and is gone
        // within a further 0.85 seconds.
        Assert.Equal("SCORE: 10", ScoreText);
        Assert.False(ship.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal("Death", ship.GetComponent<Animator>().lastTrigger);
        Engine.Run(0.85f);
        Assert.False(ship);
    }

    [Fact]
    public void AnExplodingShipKillsTheShipsItsExplosionTouches()
    {
        Gm.Menu = false;
        Spawn("enemyEx", 0, 3);
        Spawn("enemy", 1, 3.5f);
        Touch(540, 1700);
        Engine.Run(0.3f);
        // Both ships die from one note; the explosion is the one DestroySelfAtTime object and is
        // gone within 1.5 seconds.
        Assert.Equal("SCORE: 30", ScoreText);
        Assert.Single(Object.FindObjectsOfType<DestroySelfAtTime>());
        Engine.Run(1.5f);
        Assert.Empty(Object.FindObjectsOfType<DestroySelfAtTime>());
        Assert.Empty(Ships);
    }

    [Fact]
    public void AShipReachingThePlayerCostsALifeAndTheLastHeartFalls()
    {
        Gm.Menu = false;
        GameObject ship = Spawn("enemy", 0, 1.2f);
        Engine.Run(1);
        Assert.Equal(4, Gm.Hp);
        // Only the last heart in the hearts array drops below HeartY when Hp falls from 5 to 4.
        Assert.Equal(new[] { false, false, false, false, true }, Gm.hearts.Select(h => h.transform.position.y < Program.HeartY));
        Assert.Equal(("Hurt", "hurt"), (PlayerAnim.lastTrigger, Sound));
        Assert.False(ship.GetComponent<CircleCollider2D>().enabled);
    }

    [Fact]
    public void TheLastLifeEndsTheGameSavesTheHiScoreAndResets()
    {
        Play();
        // With one life left and 50 points, the ship at y = 0.5 reaches the player within 0.2
        // seconds.
        Gm.Hp = 1;
        Gm.ScoreUpdate(50);
        Spawn("enemy", 0, 0.5f);
        Engine.Run(0.2f);
        Assert.Equal("Dead", PlayerAnim.lastTrigger);
        Assert.Equal(50, ReadWriteSaveManager.Instance.GetData("hiscore", 0, false));
        Engine.Run(3.5f);
        // Within 3.5 seconds the run resets: menu song, title shown, camera back at 3.5, full
        // hearts, zero score and wave speed 1.
        Assert.Equal(("songMenu", "Menu", 1f, 3.5f), (Music.clip.name, PlayerAnim.lastTrigger, Alpha("Title"), Gm.cam.orthographicSize));
        Assert.Equal((5, "SCORE: 0", "HiScore: 50", 1f), (Gm.Hp, ScoreText, Find<Text>("HiScore").text, Gm.WaveSpeed));
        Assert.All(Gm.hearts, h => Assert.Equal(Program.HeartY, h.transform.position.y));
        Assert.Empty(Ships);
        Assert.True(Gm.Menu);
    }

    [Fact]
    public void PauseStopsTimeAndMusicAndResumes()
    {
        Play();
        Engine.Run(3);
        Gm.PauseGame();
        Assert.Equal((0f, "paused", 1f, 0f), (Time.timeScale, Music.state, Alpha("Pause"), Alpha("Game")));
        Vector3 ship = Ships[0].transform.position;
        // While time is stopped, a touch fires nothing and ships do not move.
        Touch(540, 1700);
        Engine.Run(1);
        Assert.Equal((ship, 0), (Ships[0].transform.position, Notes));
        // Calling PauseGame again toggles back to play.
        Gm.PauseGame();
        Assert.Equal((1f, "playing", 0f, 1f), (Time.timeScale, Music.state, Alpha("Pause"), Alpha("Game")));
    }

    [Fact]
    public void BackFromPauseClearsTheFieldAndReturnsToTheTitle()
    {
        Play();
        Engine.Run(3);
        Gm.PauseGame();
        // PauseBack also restores time, clears ships and shows the title within 2.5 seconds.
        Gm.PauseBack();
        Engine.Run(2.5f);
        Assert.Empty(Ships);
        Assert.Equal((1f, 1f, 0f, "songMenu"), (Time.timeScale, Alpha("Title"), Alpha("Game"), Music.clip.name));
    }

    [Fact]
    public void TheAudioSwitchIsSavedForTheNextLaunch()
    {
        Gm.AudioSwitch();
        Assert.Equal(("paused", "audioOff"), (Music.state, Find<Image>("AudioIcon").sprite.name));
        // After relaunch the saved switch keeps the music stopped rather than playing.
        Launch();
        Assert.Equal(("stopped", "audioOff"), (Music.state, Find<Image>("AudioIcon").sprite.name));
    }

    [Fact]
    public void CreditsAndTitleSwapScreens()
    {
        Gm.DisplayCreditsScreen(true);
        Engine.Run(0.6f);
        Assert.Equal((1f, 0f), (Alpha("Credits"), Alpha("Title")));
        Gm.DisplayTitleScreen(true);
        Engine.Run(0.6f);
        Assert.Equal((0f, 1f), (Alpha("Credits"), Alpha("Title")));
    }

    [Fact]
    public void ClickingThePlayerWavesOnceIn1Point5Seconds()
    {
        Engine.Send(GameObject.Find("Player"), "OnMouseDown");
        Assert.Equal(("Wave", "wave"), (PlayerAnim.lastTrigger, Sound));
        // Clearing the trigger lets the second click show the refusal within the 1.5 second wait.
        PlayerAnim.lastTrigger = null;
        Engine.Send(GameObject.Find("Player"), "OnMouseDown");
        Assert.Null(PlayerAnim.lastTrigger);
        Engine.Run(1.5f);
        Engine.Send(GameObject.Find("Player"), "OnMouseDown");
        Assert.Equal("Wave", PlayerAnim.lastTrigger);
    }

    [Fact]
    public void SplashKeepsTheSongAndShowsTheRockASecondLater()
    {
        Play();
        Gm.BackToMenuSplash();
        Engine.Run(0.9f);
        // The rock appears between 0.9 and 1.1 seconds after the splash, while the game song keeps
        // playing.
        Assert.False(Find<SpriteRenderer>("Rock").enabled);
        Engine.Run(0.2f);
        Assert.Equal(("Splash", "splash", true), (PlayerAnim.lastTrigger, Sound, Find<SpriteRenderer>("Rock").enabled));
        Assert.Equal("songGame", Music.clip.name);
        Engine.Run(1);
        Assert.Equal(1f, Alpha("Title"));
    }

    [Fact]
    public void EveryTenthScreenshotIsSaved()
    {
        // Nine calls write nothing; the tenth writes screenshot10.png to the current directory.
        for (int i = 0; i < 9; i++)
        {
            Gm.TakeScreenshot();
        }
        Assert.Empty(Directory.GetFiles(".", "*.png"));
        Gm.TakeScreenshot();
        Assert.True(File.Exists("screenshot10.png"));
    }

    [Fact]
    public void AMenuNoteRisesEverFasterAndGoesAfterFourSeconds()
    {
        Transform note = GameObject.Find("MenuNote").transform;
        float y0 = note.position.y;
        Engine.Run(1);
        float y1 = note.position.y;
        Engine.Run(1);
        // The second second's rise is larger than the first's, so the note accelerates.
        Assert.True(note.position.y - y1 > y1 - y0);
        Engine.Run(2.1f);
        Assert.Empty(Object.FindObjectsOfType<BulletUI>());
    }

    [Fact]
    public void SaveDataGivesFallbacksAndKeepsWrittenValues()
    {
        ReadWriteSaveManager save = ReadWriteSaveManager.Instance;
        // Reading with false returns the fallback; after the reload below, "kept" is 7 again, so
        // SetData with false is not persisted.
        Assert.Equal(7, save.GetData("kept", 7, false));
        save.SetData("written", false, true);
        // GetData with true stores the fallback 5, which survives the reload.
        save.GetData("fallback", 5, true);
        save.SetData("kept", 3, false);
        Assert.Equal(3, save.GetData("kept", 7, false));
        // Loading a fresh manager makes it re-read only what was persisted.
        Engine.Load(new GameObject("fresh").AddComponent<ReadWriteSaveManager>().gameObject);
        save = ReadWriteSaveManager.Instance;
        Assert.Equal((false, 5, 7), (save.GetData("written", true, false), save.GetData("fallback", 0, false), save.GetData("kept", 7, false)));
    }

    [Fact]
    public void AHitThatLeavesTheShipAliveUsesTheNoteUpAndAKillScoresOnce()
    {
        Enemy big = Spawn("enemyBig", 0, 3).GetComponent<Enemy>();
        GameObject[] notes = { new GameObject("a"), new GameObject("b"), new GameObject("c") };
        Engine.Frame();
        // A one-damage hit leaves the big ship alive and destroys the note.
        big.Hurt(notes[0], 1);
        Engine.Frame();
        Assert.Equal(("SCORE: 0", false), (ScoreText, (bool)notes[0]));
        // The killing note survives and scores 30 once; the later hit on the dead ship destroys
        // its note without scoring.
        big.Hurt(notes[1], 2);
        big.Hurt(notes[2], 1);
        Engine.Frame();
        Assert.Equal(("SCORE: 30", true, false), (ScoreText, (bool)notes[1], (bool)notes[2]));
    }

    [Fact]
    public void WavingIsRefusedWhileTheGameOrPauseScreenShows()
    {
        Play();
        Engine.Send(GameObject.Find("Player"), "OnMouseDown");
        Gm.PauseGame();
        Engine.Send(GameObject.Find("Player"), "OnMouseDown");
        // Waving is refused both during play and on the pause screen, so no sound plays.
        Assert.Null(Sound);
    }

    [Fact]
    public void DieKeepsAHigherSavedHiScore()
    {
        ReadWriteSaveManager.Instance.SetData("hiscore", 100, true);
        Gm.ScoreUpdate(50);
        Gm.Die();
        // Die keeps the saved 100 because it is above the current 50.
        Assert.Equal(100, ReadWriteSaveManager.Instance.GetData("hiscore", 0, false));
    }
}
