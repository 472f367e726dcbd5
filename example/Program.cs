// The host's part, which Unity plays in the real game: builds scene 0 and scene 1 in code (what the
// scenes would hold; the audio clips are named blank placeholders), then runs frames and takes
// typed commands, printing a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Register hands Boot and Game to SceneManager.scenes, where Engine.Frame calls the builder of a
/// pending scene after clearing every root not kept.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Order matters: Game wires shown[0] to shown[3] into Character's panel fields and shown[4]
    /// into CameraManager.pauseScreen.
    /// </summary>
    public static readonly string[] panels = { "LoseContinue", "Leaderboards", "EnterName", "NoInternet", "Pause" };
    /// <summary>
    /// Each name becomes a root object with a CustomHighscores whose URLs use the lowercased name
    /// as a path part (Daily gives daily/get and daily/add?), and Status finds each one by this
    /// exact name.
    /// </summary>
    public static readonly string[] boards = { "Daily", "Weekly", "Alltime" };

    public static void Register()
    {
        SceneManager.scenes[0] = Boot;
        SceneManager.scenes[1] = Game;
    }

    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Caches one clip per name, so equal names share an instance; the balloon and the balloon
    /// pick-up both hold the same pop clip.
    /// </summary>
    static AudioClip Clip(string name)
    {
        clips.TryAdd(name, new AudioClip { name = name });
        return clips[name];
    }

    /// <summary>
    /// The position is local to the parent, or world when parent is null; only a positive radius
    /// adds a collider, so objects made with radius 0 never take part in contacts.
    /// </summary>
    static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged", float radius = 0f, bool trigger = false)
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.parent = parent;
        made.transform.localPosition = new Vector2(x, y);
        if (radius > 0f)
        {
            CircleCollider2D collider = made.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            collider.isTrigger = trigger;
        }
        return made;
    }

    /// <summary>
    /// Removing the root from Engine.roots hides it from Find, the frame loop and contacts, while
    /// it still serves as a template for Instantiate.
    /// </summary>
    static GameObject Prefab(GameObject made)
    {
        Engine.roots.Remove(made);
        return made;
    }

    static void Boot()
    {
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.musicSource = gameManager.gameObject.AddComponent<AudioSource>();
        gameManager.sfxSource = gameManager.gameObject.AddComponent<AudioSource>();
        // Three skin templates; only id 0 starts unlocked, and it becomes the active skin.
        for (int i = 0; i < 3; i++)
        {
            Skin skin = Prefab(new GameObject("Skin" + i)).AddComponent<Skin>();
            skin.id = i;
            skin.locked = i != 0;
            gameManager.skins.Add(skin.gameObject);
        }
        gameManager.activeSkin = gameManager.skins[0];
    }

    static GameObject MakeBalloon(Transform parent, Rigidbody2D body)
    {
        // The joint body is passed apart from the parent so a balloon made with no parent, as the
        // template is, can still be tied to the player.
        GameObject balloon = Make("Balloon", 0f, 1f, parent, "Balloon", 0.3f);
        balloon.AddComponent<Balloon>().explodeSound = Clip("pop");
        balloon.AddComponent<LineRenderer>();
        balloon.AddComponent<SpriteRenderer>();
        balloon.AddComponent<SpringJoint2D>().connectedBody = body;
        Make("Hook", 0f, -0.3f, balloon.transform);
        return balloon;
    }

    static void Game()
    {
        Transform canvas = Make("Canvas", 0f, 0f).transform;
        Transform safeArea = Make("SafeArea", 0f, 0f, canvas).transform;
        Make("Gold", 0f, 0f, safeArea).AddComponent<Text>();
        Make("Heigth", 0f, 0f, safeArea).AddComponent<Text>();
        // Panels start hidden; Find and the frame loop skip inactive objects, so Status names a
        // panel only once something activates it.
        GameObject[] shown = panels.Select(name => Make(name, 0f, 0f, canvas)).ToArray();
        foreach (GameObject panel in shown)
        {
            panel.SetActive(false);
        }
        Make("Start", 0f, 0f, Make("Ground", 0f, -1f).transform);

        GameObject player = Make("Player", 0f, 0f, null, "Player", 0.3f);
        Character character = player.AddComponent<Character>();
        Rigidbody2D body = player.AddComponent<Rigidbody2D>();
        player.AddComponent<SpriteRenderer>();
        MakeBalloon(player.transform, body);
        // The template's joint already holds the player's body and Instantiate copies fields as
        // they are, so each copy is tied to this player too.
        character.balloonPrefab = Prefab(MakeBalloon(null, body));
        character.movePower = 50f;
        character.loseContinue = shown[0];
        character.leaderboards = shown[1];
        character.enterName = shown[2];
        character.noInternetLose = shown[3];
        character.gameMusic = Clip("game");
        character.menuMusic = Clip("menu");
        character.buttonSound = Clip("button");
        character.balloonPickUpSound = Clip("pickup");
        character.fallSound = Clip("fall");

        // The MainCamera tag is what Camera.main looks up; the children below are placed relative
        // to the camera and follow it.
        GameObject view = Make("Camera", 0f, 2f, null, "MainCamera");
        view.AddComponent<Camera>();
        CameraManager cameraManager = view.AddComponent<CameraManager>();
        cameraManager.player = player;
        cameraManager.heightModifier = 2f;
        cameraManager.pauseScreen = shown[4];
        cameraManager.lBorder = Make("LBorder", -2.5f, 0f, view.transform);
        cameraManager.rBorder = Make("RBorder", 2.5f, 0f, view.transform);
        // A trigger of radius 2 sitting ten units under the camera, so colliders falling that far
        // below the view touch it.
        Make("Deleter", 0f, -10f, view.transform, "Untagged", 2f, true).AddComponent<Deleter>();
        Make("Spare", 0f, 0f, view.transform);
        Make("Background", 0f, 0f, view.transform).AddComponent<Renderer>();

        foreach (string board in boards)
        {
            CustomHighscores highscores = Make(board, 0f, 0f).AddComponent<CustomHighscores>();
            highscores.getURL = "example.com/" + board.ToLower() + "/get";
            highscores.postURL = "example.com/" + board.ToLower() + "/add?";
        }

        foreach (float x in new[] { 1f, 1.6f })
        {
            Make("Coin", x, 0f, null, "Collectible", 0.3f, true).AddComponent<Coin>().coinPickUpSound = Clip("coin");
        }
        // Unlike the coins, the pick-up is solid, so touching it sends OnCollisionEnter2D rather
        // than OnTriggerEnter2D.
        GameObject pickUp = Make("BalloonPickUp", 2.2f, 0f, null, "Collectible", 0.3f);
        pickUp.AddComponent<BalloonPickUp>().explodeSound = Clip("pop");
        pickUp.AddComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f);
        GameObject enemy = Make("Enemy", 1f, 8f, null, "Enemy", 0.5f);
        enemy.AddComponent<EnemySide>();
        enemy.AddComponent<EnemySound>().enemySound = Clip("enemy");
        Bird bird = Make("Bird", 0f, 0f, null, "EnemyMoving", 0.3f).AddComponent<Bird>();
        bird.speed = 3f;
        bird.spawnSound = Clip("bird");
        bird.dangerSound = Clip("danger");
        // The renderer is added after the sign becomes a template, which still works because
        // copies take the components present when they are made.
        bird.dangerSign = Prefab(Make("DangerSign", 0f, 0f));
        bird.dangerSign.AddComponent<SpriteRenderer>();
        foreach (float y in new[] { -4f, 3f })
        {
            Make("BackItem", 0f, y, null, "BackItem", 0.5f, true).AddComponent<BackItem>();
        }
    }
}

public static class Program
{
    public static void Main()
    {
        // Invariant culture makes the F2 values in Status use a dot whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        // LoadScene only marks scene 0 pending; the first Run frame builds it.
        SceneManager.LoadScene(0);
        Run(2);
        Console.WriteLine(Status());
        // Reads until input ends; a line matching no command runs no frame but still prints the
        // status.
        for (string line; (line = Console.ReadLine()) != null; )
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // "key D 30" holds D for 30 frames, then releases every key; the key must name a
            // KeyCode member.
            if (words.Length > 2 && words[0] == "key")
            {
                Input.held.Add(Enum.Parse<KeyCode>(words[1]));
                Run(int.Parse(words[2]));
                Input.held.Clear();
            }
            else if (words.Length > 1 && words[0] == "frames")
            {
                Run(int.Parse(words[1]));
            }
            else if (words.Length > 2 && words[0] == "tap")
            {
                // "tap Name Method [value]" sends to every behaviour on the first live object
                // matching the name or slash path, does nothing if none matches, then runs one
                // frame.
                GameObject.Find(words[1])?.SendMessage(words[2], words.Length > 3 ? Value(words[3]) : null);
                Run(1);
            }
            Console.WriteLine(Status());
        }
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Tries bool, then float, else keeps the word: "true" gives true, "2.5" gives 2.5f, "7" gives
    /// 7f rather than an int, and "Bob" stays a string.
    /// </summary>
    static object Value(string word)
    {
        if (bool.TryParse(word, out bool flag))
        {
            return flag;
        }
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : word;
    }

    /// <summary>
    /// Looks up the player, camera, boards, canvas texts and Ground by name, so it reads objects of
    /// both scenes; Bird and DangerSign may be absent and show as gone or False.
    /// </summary>
    static string Status()
    {
        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        GameObject player = GameObject.Find("Player");
        Character character = player.GetComponent<Character>();
        GameObject bird = GameObject.Find("Bird");
        // Each board prints as Name[id|score|skin|name,...], with empty brackets while its scores
        // list is null.
        string rows = string.Join(" ", Scenes.boards.Select(board => board + "[" + string.Join(",",
            (GameObject.Find(board).GetComponent<CustomHighscores>().scores ?? new List<CustomHighscores.CustomScore>())
            .Select(s => s.playerID + "|" + s.score + "|" + s.skin + "|" + s.playerName)) + "]"));
        return $"player ({player.transform.position.x:F2}, {player.transform.position.y:F2}) height {GameObject.Find("Canvas/SafeArea/Heigth").GetComponent<Text>().text}"
            + $" gold '{GameObject.Find("Canvas/SafeArea/Gold").GetComponent<Text>().text}' balloons {character.balloonCount} alive {character.alive} online {gameManager.online}"
            + $" camera y {Camera.main.transform.position.y:F2} size {Camera.main.orthographicSize:F2} music {gameManager.musicSource.clip?.name} {gameManager.musicSource.volume:F2}"
            + $" sfx {gameManager.sfxSource.lastPlayed?.name} sfx-volume {gameManager.sfxSource.volume:F2} time {Time.timeScale}"
            + $" bird {(bird == null ? "gone" : $"({bird.transform.position.x:F2}, {bird.transform.position.y:F2})")} sign {GameObject.Find("DangerSign") != null}"
            + $" ground y {GameObject.Find("Ground").transform.position.y:F2} back [{string.Join(",", Engine.Live().Where(g => g.name == "BackItem").Select(g => g.transform.position.x.ToString("F2")))}]"
            + $" panels [{string.Join(",", Scenes.panels.Where(name => GameObject.Find("Canvas/" + name) != null))}] {rows}";
    }
}
