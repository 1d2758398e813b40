// The host's part: builds the two scenes in code (audio clips are blank), starts on "Titlescreen",
// runs frames at 60 a second from typed commands and prints the screen after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each Step advances the game clock by this much; wait S runs S / FrameTime frames, rounded.
    /// </summary>
    public const float FrameTime = 1.0f / 60.0f;
    /// <summary>
    /// Set when the title is built and cleared when Level1 is built, so click acts only while the
    /// title is loaded.
    /// </summary>
    static TitleLogic newGameButtonTarget;

    public static void Main()
    {
        Start("PlayerPrefs.txt");
        Console.WriteLine(Screen());
        string line;
        // ReadLine returns null at the end of input, which ends the loop.
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
            Console.WriteLine(Screen());
        }
    }

    public static void Start(string prefsPath)
    {
        // A new run: what an earlier run left in the scene leaves without messages.
        Host.scene.Clear();
        // Builders are registered before LoadLevel, which looks the scene name up in
        // sceneBuilders.
        Host.prefsPath = prefsPath;
        Host.sceneBuilders["Titlescreen"] = BuildTitlescreen;
        Host.sceneBuilders["Level1"] = BuildLevel1;
        // Cleared so axes held by a move in an earlier run do not push the new run's craft.
        Host.axes.Clear();
        Host.LoadLevel("Titlescreen");
        // One frame starts the title's behaviours before the first printout.
        Host.Step(FrameTime);
    }

    /// <summary>
    /// click: the New Game button; move H V: hold the axes; fire X Z: the mouse over world X, Z and
    /// Fire1 for one frame; wait S: S seconds of frames.
    /// </summary>
    public static void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word after the first that is not an invariant-culture number makes float.Parse throw,
        // and move, fire or wait with too few numbers throws IndexOutOfRangeException.
        float[] numbers = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        // An empty line has no first word, so FirstOrDefault gives null and the help line is
        // printed.
        switch (words.FirstOrDefault())
        {
            case "click":
                if (newGameButtonTarget != null)
                {
                    newGameButtonTarget.OnClickNewGame();
                    // One frame loads the level and one starts it.
                    Host.Step(FrameTime);
                    Host.Step(FrameTime);
                }
                break;
            // The axes stay set until the next move, and no frame runs here, so the push happens
            // during a later wait or fire.
            case "move":
                Host.axes["Horizontal"] = numbers[0];
                Host.axes["Vertical"] = numbers[1];
                break;
            case "fire":
                // The stub camera maps screen (x, y) to world (x, z), so fire X Z aims at world X,
                // Z; Step clears buttonsDown at its end, so Fire1 is down for this one frame.
                Host.mousePosition = new Vector3(numbers[0], numbers[1], 0.0f);
                Host.buttonsDown.Add("Fire1");
                Host.Step(FrameTime);
                break;
            case "wait":
                // wait 3.5 runs 210 frames; a wait under half a frame runs none.
                for (int i = 0; i < Math.Round(numbers[0] / FrameTime); i++)
                {
                    Host.Step(FrameTime);
                }
                break;
            default:
                Console.WriteLine("commands: click | move H V | fire X Z | wait S");
                break;
        }
    }

    public static string Screen()
    {
        // Active objects in scene order: name, position to two decimals, yaw in whole degrees and
        // any label's text in quotes; hidden ones such as GameOverText are left out.
        return "--\n" + string.Join("\n", Host.scene.Where(go => go.activeSelf).Select(go =>
        {
            Vector3 p = go.transform.position;
            Text text = go.GetComponent<Text>();
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.00}, {2:0.00}, {3:0.00}) yaw {4:0}{5}",
                go.name, p.x, p.y, p.z, go.transform.rotation.eulerAngles.y, text == null ? "" : " \"" + text.text + "\"");
        }));
    }

    static void BuildTitlescreen()
    {
        newGameButtonTarget = Make("TitleLogic", 0.0f, 0.0f, 0.0f).AddComponent<TitleLogic>();
        newGameButtonTarget.timeText = Label("HiscoreText", 100.0f, "");
        // This label only shows; click calls TitleLogic directly through newGameButtonTarget.
        Label("NewGameButton", 0.0f, "New Game");
    }

    static void BuildLevel1()
    {
        newGameButtonTarget = null;
        GameObject gameStateObject = Make("GameState", 0.0f, 0.0f, 0.0f);
        gameStateObject.AddComponent<AudioSource>();
        GameState state = gameStateObject.AddComponent<GameState>();

        GameObject player = Make("Player", 0.0f, 10.0f, 0.0f, "Player");
        state.playerTransform = player.transform;
        state.playerRigidBody = player.AddComponent<Rigidbody>();
        Box(player, 1.0f, 1.0f, 1.0f);
        player.AddComponent<HandlePlayer>().gameStateComponent = state;
        // No transform hierarchy here: the shell and the fan turn where the craft started.
        state.playerShell = Make("PlayerShell", 0.0f, 10.0f, 0.0f).transform;
        state.playerRotateYAxisComponent = Make("PlayerFan", 0.0f, 10.5f, 0.0f).AddComponent<RotateYAxis>();

        // Box sizes are full extents around the position: the terrain's top is y 0 and the jet
        // spans x -2.7..-0.7 and y 0..20.
        Box(Make("Terrain", 0.0f, -1.0f, 0.0f, "Terrain"), 200.0f, 2.0f, 200.0f);
        Box(Make("Jet", -1.7f, 10.0f, 0.0f, "Jet"), 2.0f, 20.0f, 2.0f);
        GameObject updraft = Make("Updraft", 20.6f, 6.0f, 0.0f);
        // The updraft trigger spans x 0.6..40.6, y 0..12 and z -20..20, so the craft at x 0 with
        // half width 0.5 starts just outside it.
        Box(updraft, 40.0f, 12.0f, 40.0f).isTrigger = true;
        updraft.AddComponent<HandleUpdraftCollision>().gameStateComponent = state;
        Make("EnemySpawnPoint", 20.0f, 0.0f, 20.0f, "EnemySpawnPoint");
        Make("EnemySpawnPoint", -20.0f, 0.0f, 20.0f, "EnemySpawnPoint");
        Make("EnemyNavPoint", 10.0f, 0.0f, 10.0f, "EnemyNavPoint");
        Make("EnemyNavPoint", -10.0f, 0.0f, 10.0f, "EnemyNavPoint");
        Make("CrystalsBunch", 0.0f, 0.0f, -5.0f);
        // Camera.main finds this by its tag, and every screen ray starts at its height 100.
        Make("MainCamera", 0.0f, 100.0f, 0.0f, "MainCamera").AddComponent<Camera>();

        state.timeText = Label("TimeText", 300.0f, "");
        state.healthBarBug = Label("HeightBarBug", 200.0f, "bug").transform;
        state.taskText = Label("TaskText", 250.0f, "Keep the bugs away from the crystals!");
        state.gameOverText = Label("GameOverText", 0.0f, "Game Over");
        // Hidden from Find and Screen until SetActive(true) is called on it.
        state.gameOverText.SetActive(false);

        // Prefabs stay out of the scene; Instantiate copies these components onto each clone.
        GameObject enemy = Host.Prefab("Enemy");
        enemy.tag = "EnemyTypeA";
        enemy.AddComponent<HandleEnemy>();
        enemy.AddComponent<NavMeshAgent>();
        Box(enemy, 1.0f, 1.0f, 1.0f);
        state.enemySpawnables = new[] { enemy };
        state.explosionParticlSystem = Host.Prefab("Explosion");
        state.explosionParticlSystem.AddComponent<HandleAge>();
        state.largeExplosionParticlSystem = Host.Prefab("LargeExplosion");
        state.largeExplosionParticlSystem.AddComponent<HandleAge>();
        state.fireSfx = state.explosionSfx = state.gameOverSfx = state.moveSfx = state.toCrystalsSfx = state.updraftSfx = new AudioClip();
    }

    static GameObject Make(string name, float x, float y, float z, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static Collider Box(GameObject go, float x, float y, float z)
    {
        Collider box = go.AddComponent<Collider>();
        box.size = new Vector3(x, y, z);
        return box;
    }

    static GameObject Label(string name, float y, string text)
    {
        GameObject go = Make(name, 0.0f, y, 0.0f);
        go.AddComponent<Text>().text = text;
        return go;
    }
}
