// The start: does the engine's part for the game in src/ and no more. It builds the scene in code,
// runs frames, and turns typed commands into touches and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using EZCameraShake;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Reads commands from standard input until it ends. It prints the status line after each accepted
/// command and the usage text after any other.
/// </summary>
public static class Program
{
    /// <summary>The hearts' height on the canvas, in pixels.</summary>
    public const float HeartY = 1850f;
    /// <summary>
    /// Printed instead of the status line whenever Command returns false. That includes a blank
    /// line, and a touch or wait with a missing or unparsable number.
    /// </summary>
    const string Usage = "commands: start | pause | back | audio | credits | title | splash | screenshot | wave | touch X Y | release | wait S";

    static void Main()
    {
        // This is set before anything else, so float.TryParse reads "1.5" with a dot and the
        // status line prints dots on any machine locale. A comma-decimal culture would otherwise
        // misread "wait 1.5".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        LoadScene();
        // One frame runs before the first status line, because objects get Start on their first
        // frame. The initial status therefore shows a started scene at t=0.02 (1/60 rounded).
        Engine.Frame();
        Console.WriteLine(Status());
        string line;
        // ReadLine gives null when input ends, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets commands carry extra spaces. A blank line yields no words,
            // which Command treats as unknown.
            if (!Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Console.WriteLine(Usage);
                continue;
            }
            // Only wait advances time; the other commands just call into the game. Anything they
            // start through a tween, such as a fade or a zoom, moves only during a later wait.
            Console.WriteLine(Status());
        }
    }

    static bool Command(string[] w)
    {
        GameManager gm = GameManager.Instance;
        // An empty word array switches on "" and so falls to default.
        switch (w.Length > 0 ? w[0] : "")
        {
            case "start": gm.StartGame(); break;
            case "pause": gm.PauseGame(); break;
            case "back": gm.PauseBack(); break;
            case "audio": gm.AudioSwitch(); break;
            case "credits": gm.DisplayCreditsScreen(true); break;
            case "title": gm.DisplayTitleScreen(true); break;
            case "splash": gm.BackToMenuSplash(); break;
            case "screenshot": gm.TakeScreenshot(); break;
            // Calls OnMouseDown on every behaviour of Player, as a click on it would, without
            // running a frame.
            case "wave": Engine.Send(GameObject.Find("Player"), "OnMouseDown"); break;
            // Touches persist. A touch stays down through every frame of later waits until release
            // replaces it with an empty array.
            case "release": Input.touches = new Touch[0]; break;
            // A wrong word count or a non-number fails the guard and reaches default, so usage is
            // printed. X and Y are screen pixels on the 1080 by 1920 screen.
            case "touch" when w.Length == 3 && float.TryParse(w[1], out float x) && float.TryParse(w[2], out float y):
                Input.touches = new[] { new Touch { position = new Vector2(x, y) } };
                break;
            // Runs Math.Round(S*60) frames: wait 1 is 60 frames and wait 0.5 is 30. Wait 0.001
            // rounds to 0 and runs none, and a negative S also runs none.
            case "wait" when w.Length == 2 && float.TryParse(w[1], out float s):
                Engine.Run(s);
                break;
            default: return false;
        }
        return true;
    }

    /// <summary>The status line: what the player would see and hear.</summary>
    public static string Status()
    {
        GameManager gm = GameManager.Instance;
        AudioSource music = gm.GetComponent<AudioSource>();
        GameObject player = GameObject.Find("Player");
        // Counts live clones of one enemy prefab, named as Instantiate names them ("Ship(Clone)"),
        // skipping any whose CircleCollider2D is disabled. The prefabs themselves never enter the
        // scene, so they are not counted.
        Func<string, int> ships = n => Object.FindObjectsOfType<Enemy>().Count(e => e.gameObject.name == n + "(Clone)" && e.GetComponent<CircleCollider2D>().enabled);
        // Each screen's alpha with up to two decimals: 1 prints "1", 0.5 prints "0.5" and 0.333
        // prints "0.33". GameObject.Find gives null for a missing name, so a renamed screen throws
        // here.
        Func<string, string> alpha = n => GameObject.Find(n).GetComponent<CanvasGroup>().alpha.ToString("0.##");
        // A heart counts as fallen once its y drops below HeartY, where LoadScene puts all five; a
        // heart exactly at HeartY is not fallen. Music shows the clip name and the AudioSource
        // state. Anim and sound keep only the latest trigger and one-shot clip.
        return $"t={Time.time:0.00} title={alpha("Title")} credits={alpha("Credits")} game={alpha("Game")} pause={alpha("Pause")} " +
            $"zoom={gm.cam.orthographicSize:0.##} score=\"{GameObject.Find("Score").GetComponent<Text>().text}\" " +
            $"hi=\"{GameObject.Find("HiScore").GetComponent<Text>().text}\" hp={gm.Hp} " +
            $"fallen={gm.hearts.Count(h => h.GetComponent<RectTransform>().anchoredPosition.y < HeartY)} wave={gm.WaveSpeed:0.00} " +
            $"ships={ships("Ship")}/{ships("BigShip")}/{ships("ExShip")} notes={Object.FindObjectsOfType<Bullet>().Length} " +
            $"menunotes={Object.FindObjectsOfType<BulletUI>().Length} music={music.clip?.name}:{music.state} " +
            $"icon={GameObject.Find("AudioIcon").GetComponent<Image>().sprite?.name} anim={player.GetComponent<Animator>().lastTrigger} " +
            $"sound={player.GetComponent<AudioSource>().lastOneShot?.name} rock={(GameObject.Find("Rock").GetComponent<SpriteRenderer>().enabled ? "on" : "off")}";
    }

    /// <summary>
    /// Builds the scene in code, setting the serialized fields as the engine's scene loader would,
    /// and loads it into the engine stand-in.
    /// </summary>
    public static void LoadScene()
    {
        // Only objects made through make go into the scene. Prefab builds objects outside this
        // list, so they get no Awake or frames and serve only as templates for Instantiate.
        List<GameObject> scene = new List<GameObject>();
        Func<string, GameObject> make = n =>
        {
            GameObject o = new GameObject(n);
            scene.Add(o);
            return o;
        };
        // One sprite list shared by both note prefabs and the menu note.
        List<Sprite> notes = new List<Sprite> { new Sprite("note1"), new Sprite("note2"), new Sprite("note3") };

        GameObject camera = make("Main Camera");
        // Set before Load, whose Awake calls let CameraShaker take this as its rest position.
        camera.transform.position = new Vector3(0, 0, -10);
        // 3.5 replaces the Camera default of 5 and is the zoom shown in the status line.
        // ScreenToWorldPoint scales touch positions by it.
        Camera cam = Add<Camera>(camera, ("orthographicSize", 3.5f));
        camera.AddComponent<CameraShaker>();
        make("SaveManager").AddComponent<ReadWriteSaveManager>();

        List<GameObject> hearts = new List<GameObject>();
        // Five hearts at x = 80, 200, 320, 440, 560 (80 + 120 i), all at HeartY. Their Rigidbody2D
        // has zero velocity and zero gravityScale, so they stay put until the game changes one of
        // those.
        for (int i = 0; i < 5; i++)
        {
            GameObject heart = make("Heart" + i);
            heart.AddComponent<RectTransform>().anchoredPosition = new Vector2(80 + 120 * i, HeartY);
            heart.AddComponent<Rigidbody2D>();
            hearts.Add(heart);
        }
        // A screen is interactable and blocks raycasts exactly when its alpha is above 0. Only
        // Title starts at 1.
        Func<string, float, CanvasGroup> screen = (n, a) => Add<CanvasGroup>(make(n), ("alpha", a), ("interactable", a > 0), ("blocksRaycasts", a > 0));
        GameObject menuNote = make("MenuNote");
        menuNote.AddComponent<RectTransform>().anchoredPosition = new Vector2(540, 300);
        menuNote.AddComponent<Image>();
        Add<BulletUI>(menuNote, ("musicNotes", notes));

        GameObject rock = make("Rock");
        // The rock starts hidden, so the status line shows rock=off until something enables this
        // renderer.
        SpriteRenderer rockSprite = Add<SpriteRenderer>(rock, ("enabled", false));
        GameObject player = make("Player");
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Rigidbody2D>();
        // A Splash trigger on this Animator calls WaterSplash and then ShowDaRock on Player's
        // behaviours at once, in that order.
        Add<Animator>(player, ("events", new Dictionary<string, string[]> { ["Splash"] = new[] { "WaterSplash", "ShowDaRock" } }));
        player.AddComponent<AudioSource>();
        player.AddComponent<CircleCollider2D>();
        Player p = Add<Player>(player, ("bullet", Note("Note", 1, 0.2f, notes)), ("bulletBig", Note("BigNote", 2, 0.35f, notes)), ("cam", cam),
            ("rock", rockSprite), ("audioClips", new List<AudioClip> { new AudioClip("shot1"), new AudioClip("shot2"), new AudioClip("shot3") }),
            ("sndSplash", new AudioClip("splash")), ("sndWave", new AudioClip("wave")), ("sndHurt", new AudioClip("hurt")));

        // Four walls, each a circle of radius 100, with centres at y = 107.5 and -107.5, then x =
        // 105 and -105. Their near edges lie at y = ±7.5 and x = ±5 (107.5 - 100 = 7.5), enclosing
        // a 10 by 15 area around the origin.
        for (int i = 0; i < 4; i++)
        {
            GameObject wall = make("Wall");
            wall.tag = "Wall";
            wall.transform.position = i < 2 ? new Vector3(0, i == 0 ? 107.5f : -107.5f, 0) : new Vector3(i == 2 ? 105f : -105f, 0, 0);
            Add<CircleCollider2D>(wall, ("radius", 100f));
        }

        // Explosion is tagged Explode and is handed only to the ExShip prefab below.
        GameObject explosion = Prefab("Explosion", "Explode", 1.5f);
        explosion.AddComponent<DestroySelfAtTime>();
        GameObject destroyAll = Prefab("DestroyAll", "Untagged", 20f);
        destroyAll.AddComponent<DestroyAll>();

        GameObject manager = make("GameManager");
        manager.AddComponent<AudioSource>();
        // Fields are set before Load, so Awake already sees them; heartPositions gets one zero
        // vector per heart, SpawnTime six zeros. Score, HiScore, AudioIcon and the four screens
        // are made inside this argument list, so they join the scene after GameManager. They carry
        // no MonoBehaviour, so GameManager's Awake is still the last one Load sends, after
        // ReadWriteSaveManager's and Player's.
        Add<GameManager>(manager, ("Menu", true), ("hearts", hearts), ("heartPositions", hearts.Select(h => new Vector2()).ToList()),
            ("SpawnTime", new List<float> { 0, 0, 0, 0, 0, 0 }), ("cam", cam), ("camZoomTime", 1f), ("camEase", Ease.InOutSine),
            ("menuAlphaTime", 0.5f), ("menuAlphaEase", Ease.Linear),
            ("scoreText", Add<Text>(make("Score"), ("text", "SCORE: 0"))), ("hiScoreText", Add<Text>(make("HiScore"))),
            ("player", p), ("enemy", Ship("Ship", "notexplode", 1, 10, 0.75f, 1.5f, null)), ("enemyBig", Ship("BigShip", "notexplode", 3, 30, 0.5f, 1f, null)),
            ("enemyEx", Ship("ExShip", "explode", 1, 20, 1f, 2f, explosion)), ("destroyAll", destroyAll), ("rock", rockSprite),
            ("songGame", new AudioClip("songGame")), ("songMenu", new AudioClip("songMenu")), ("audioSprite", Add<Image>(make("AudioIcon"))),
            ("audioSpriteOn", new Sprite("audioOn")), ("audioSpriteOff", new Sprite("audioOff")),
            ("titleScreen", screen("Title", 1)), ("creditsScreen", screen("Credits", 0)), ("gameScreen", screen("Game", 0)), ("pauseScreen", screen("Pause", 0)));

        // Load sends Awake to each object in list order.
        Engine.Load(scene.ToArray());
    }

    /// <summary>
    /// Builds a template with the given tag and a circle collider of the given radius, kept out of
    /// the scene.
    /// </summary>
    static GameObject Prefab(string name, string tag, float radius)
    {
        GameObject o = new GameObject(name) { tag = tag };
        Add<CircleCollider2D>(o, ("radius", radius));
        return o;
    }

    static GameObject Note(string name, int dmg, float radius, List<Sprite> notes)
    {
        GameObject o = Prefab(name, "Untagged", radius);
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<Rigidbody2D>();
        Add<Bullet>(o, ("dmg", dmg), ("musicNotes", notes));
        return o;
    }

    /// <summary>
    /// Enemy template, tagged Enemy with radius 0.4. Only ExShip gets an explode prefab; the other
    /// two get null.
    /// </summary>
    static GameObject Ship(string name, string type, int hp, int score, float speedMin, float speedMax, GameObject explode)
    {
        GameObject o = Prefab(name, "Enemy", 0.4f);
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<Animator>();
        Add<Enemy>(o, ("enemyType", type), ("hp", hp), ("scoreGive", score), ("speedMin", speedMin), ("speedMax", speedMax), ("explode", explode));
        return o;
    }

    /// <summary>Adds a component and sets its fields, private ones included, by name.</summary>
    static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component, new()
    {
        T c = o.AddComponent<T>();
        foreach ((string field, object value) in fields)
        {
            // GetField on T finds public fields inherited from base classes, such as
            // Behaviour.enabled, but not private ones declared in a base class. An unknown name
            // makes GetField return null, so SetValue throws NullReferenceException. A value of
            // the wrong type makes SetValue throw ArgumentException.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);
        }
        return c;
    }
}
