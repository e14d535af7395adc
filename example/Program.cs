/*
 * Runs the game without a window, driven by standard input. Start registers builders for the two
 * scenes, loads the lobby and starts the server. After that, each typed line becomes a command
 * that acts on objects found at that moment, and one engine frame follows it. The Lobby builder
 * wires prefabs and managers as the lobby scene's saved values would. GamePlay builds the table,
 * sixteen balls, UI, a sphere caster and a top-down camera whenever that scene is loaded, writing
 * private serialized fields through reflection. When input ends, Engine.Quit tears everything
 * down.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FishNet;
using FishNet.Managing;
using FishNet.Object;
using FishNet.Transporting.Bayou;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenvotix;

/// <summary>
/// The host's part: the objects that the project's scenes hold, the frames, and the player's input
/// from typed lines.
/// </summary>
public static class Program
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so the table mask is 1 &lt;&lt; 8 = 256 and the ball
    /// mask is 1 &lt;&lt; 9 = 512.
    /// </summary>
    public const int TableLayer = 8, BallLayer = 9;
    private const string Usage = "usage: connect | ip ADDRESS | wait SECONDS | force VALUE | shoot | status | mouse X Y | press | release | save KEY VALUE | load KEY | remove KEY";

    public static void Main()
    {
        // Start must come before the first line, so the lobby objects exist and the server is
        // running when commands look them up.
        Start();
        // The loop ends only when ReadLine returns null at end of input. An empty line still
        // reaches Execute, which splits it to no words and prints the usage.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Execute(line);
        }
        // Destroying every object here lets OnDisable and OnDestroy run before the process exits.
        Engine.Quit();
    }

    /// <summary>
    /// Loads the lobby and starts the server, as a server build's NetworkManager does.
    /// </summary>
    public static void Start()
    {
        // Builders must be registered before any load, because LoadScene looks the builder up by
        // scene name. GamePlayScene is built only when something later loads it by that name.
        UnityEngine.SceneManagement.SceneManager.Register("LobbyScene", Lobby);
        UnityEngine.SceneManagement.SceneManager.Register("GamePlayScene", GamePlay);
        // The lobby is built and activated right away, so the NetworkManager exists before
        // InstanceFinder is asked for its ServerManager on the next line.
        UnityEngine.SceneManagement.SceneManager.LoadScene("LobbyScene", LocalPhysicsMode.None);
        // The server is started first, so a client that connects later has its player prefab
        // spawned.
        InstanceFinder.ServerManager.StartConnection();
    }

    /// <summary>
    /// Runs one typed line, then one frame; an unknown or malformed line prints the usage and is skipped.
    /// </summary>
    public static void Execute(string line)
    {
        // RemoveEmptyEntries tolerates repeated spaces: "wait  2" still splits to [wait, 2].
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the command is parsed as an invariant-culture float, with NaN marking a
        // non-number. For "mouse 3 abc" this gives [3, NaN], which the mouse guard rejects.
        // Commands that take words, such as save, ignore this array.
        var numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : float.NaN).ToArray();
        // List patterns match the exact word count, so "shoot now" or a bare "ip" falls to
        // default. The when guards also send a non-number, or a negative wait, to default.
        switch (words)
        {
            case ["connect"]:
                new GameObject("AutoConnectHostAndClient").AddComponent<AutoConnectHostAndClient>();
                break;
            case ["ip", var address]:
                Find<SetIpServer>().SetIpServerChange(address);
                Console.WriteLine(Find<Bayou>().GetClientAddress());
                break;
            // Run rounds the seconds to whole fixed steps. "wait 1" runs 1 / 0.02 = 50 frames,
            // while "wait 0.01" rounds 0.5 to 0 frames, and only the single frame after the switch
            // runs.
            case ["wait", _] when numbers[0] >= 0:
                Engine.Run(numbers[0]);
                break;
            // NaN is kept out here, but any other number is passed to the slider as typed.
            case ["force", _] when !float.IsNaN(numbers[0]):
                Find<Slider>().value = numbers[0];
                break;
            case ["shoot"]:
                Find<Button>().onClick.Invoke();
                break;
            case ["status"]:
                Status();
                break;
            case ["mouse", _, _] when !numbers.Any(float.IsNaN):
                Input.MoveMouse(numbers[0], numbers[1]);
                break;
            // One case serves both words; comparing words[0] with "press" gives true for a press
            // and false for a release.
            case ["press" or "release"]:
                Input.SetMouseButton(words[0] == "press");
                break;
            case ["save", var key, var value]:
                Find<TestLocalStorage>().Save(key, value);
                break;
            case ["load", var key]:
                Console.WriteLine(Find<TestLocalStorage>().Load(key));
                break;
            case ["remove", var key]:
                Find<TestLocalStorage>().Remove(key);
                break;
            default:
                Console.WriteLine(Usage);
                // Returning skips the frame, so a mistyped line leaves game time unchanged.
                return;
        }
        // Each accepted command is followed by exactly one frame, so its effects pass through
        // Start, FixedUpdate, physics, Update and LateUpdate before the next line is read.
        Engine.Frame();
    }

    private static void Status()
    {
        // The cast reaches visuPLayer on the concrete ConnectionManager. It throws
        // InvalidCastException if the registered manager has another type.
        var players = (ConnectionManager)GameController.Instance.GetComponentManager<IConnectionManager>();
        Console.WriteLine("Players: " + string.Join(", ", players.visuPLayer.Select(player => player.GetPlayerName())));
        foreach (var match in UnityEngine.Object.FindObjectsByType<GameManager>(FindObjectsSortMode.None))
        {
            // A null Owner prints as turn "none". Otherwise the owner's ClientId names the turn,
            // for example Jogador0 for the first client connection.
            var owner = match.CueBall.NetworkObject.Owner;
            Console.WriteLine($"Turn: {(owner == null ? "none" : "Jogador" + owner.ClientId)}, shot allowed: {match.canPlayerShoot}");
            // A stick belongs to this match when its CameraOrbit targets this match's cue ball
            // transform.
            foreach (var stick in UnityEngine.Object.FindObjectsByType<StickHandlerOld>(FindObjectsSortMode.None).Where(s => s.GetComponent<CameraOrbit>().target == match.CueBall.transform))
            {
                Console.WriteLine($"Stick of Jogador{stick.OwnerId}: {stick.transform.position}");
            }
            Console.WriteLine($"Cue ball: {match.CueBall.transform.position}, stopped: {match.CueBall.IsStopped()}");
        }
        foreach (var caster in UnityEngine.Object.FindObjectsByType<SphereCaster>(FindObjectsSortMode.None))
        {
            Console.WriteLine("Under the mouse: " + (caster.currentHitObject == null ? "nothing" : caster.currentHitObject.name));
        }
    }

    /// <summary>
    /// Returns any one live instance, or null when none exists, so each command acts on whichever
    /// object of that type is found.
    /// </summary>
    private static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();

    private static T Make<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// Sets a [SerializeField] field, as the scene's saved values would.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // Only non-public instance fields declared on the target's own type are found, not private
        // fields of base classes. A wrong name makes GetField return null, so SetValue throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static void Lobby()
    {
        // The stick prefab is built first because the player prefab's PlayerController keeps a
        // reference to it.
        var stick = Engine.Prefab(() =>
        {
            var handler = Make<NetworkObject>("Stick").gameObject.AddComponent<StickHandlerOld>();
            // The orbit camera collides with the table layer only, mask 256.
            handler.gameObject.AddComponent<CameraOrbit>().collisionLayers = 1 << TableLayer;
            handler.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 1.4f);
            // Parenting the camera to the stick makes it move with the stick.
            handler.MainCamera = Make<Camera>("StickCamera");
            handler.MainCamera.transform.SetParent(handler.transform);
            return handler;
        });
        var player = Engine.Prefab(() =>
        {
            var networkObject = Make<NetworkObject>("Player");
            networkObject.gameObject.AddComponent<PlayerController>().PrefabStick = stick;
            return networkObject;
        });
        var managers = new[]
        {
            Engine.Prefab(() => Make<ConnectionManager>("ConnectionManager").gameObject),
            Engine.Prefab(() => Make<Zenvotix.SceneManager>("SceneManager").gameObject),
            Engine.Prefab(() => Make<InputManager>("InputManager").gameObject)
        };

        // Bayou must sit on the NetworkManager's own object, because the client reads its address
        // through GetComponent<Bayou> on that object.
        var network = Make<NetworkManager>("NetworkManager");
        network.gameObject.AddComponent<Bayou>();
        // The server instantiates this prefab for each client connection.
        network.PlayerPrefab = player;
        Set(Make<GameController>("GameController"), "managersPrefab", managers);
        Make<WaitingListController>("WaitingListController");
        Make<GameServer>("GameServer");
        Make<SetIpServer>("SetIpServer");
        Make<TestLocalStorage>("TestLocalStorage");
    }

    private static void GamePlay()
    {
        // The table is 1 high and centred at y -0.6, so its top is at -0.1, exactly where the
        // bottoms of the 0.2-high ball colliders centred at y 0 rest.
        var table = Make<BoxCollider>("Table");
        table.size = new Vector3(4, 1, 8);
        table.transform.position = new Vector3(0, -0.6f, 0);
        table.gameObject.layer = TableLayer;
        var bounds = table.gameObject.AddComponent<CreateBounds>();
        bounds.areaCenter = new Vector3(0, 0.6f, 0);
        // The area is 3 by 7, a 0.5 inset on each side of the 4 by 8 table.
        bounds.areaSize = new Vector3(3, 1, 7);

        // Indices 0 to 14 make object balls, four to a row: i % 4 gives x = -0.45, -0.15, 0.15 or
        // 0.45, and i / 4 gives z = 2.6, 2.9, 3.2 or 3.5. So Ball15 (i = 14) lands at (0.15, 0,
        // 3.5), the last row holds three balls, and index 15 is the cue ball at z -2.5.
        var balls = Enumerable.Range(0, 16).Select(i => i < 15 ? MakeBall<Ball>("Ball" + (i + 1), new Vector3(i % 4 * 0.3f - 0.45f, 0, 2.6f + i / 4 * 0.3f)) : MakeBall<CueBall>("CueBall", new Vector3(0, 0, -2.5f))).ToArray();
        // The cast holds because index 15 was made with MakeBall<CueBall>.
        var cueBall = (CueBall)balls[15];
        Set(cueBall, "layerMask", (LayerMask)(1 << TableLayer));
        Set(cueBall, "createBounds", bounds);
        Set(cueBall, "sphereRadius", 0.1f);
        Set(cueBall, "isDraggable", true);
        var triangle = Make<ArrangeTriangle>("ArrangeTriangle");
        // Only Ball1 to Ball3 are handed to ArrangeTriangle.
        triangle.objectsToArrange = balls.Take(3).Select(ball => ball.transform).ToArray();
        triangle.center = new Vector3(0, 0, 2);
        triangle.radius = 0.3f;

        var gameManager = Make<GameManager>("GameManager");
        gameManager.SpawPoint = new GameObject("SpawPoint").transform;
        gameManager.SpawPoint.position = new Vector3(0, 1, -5);
        // Balls starts empty; the sixteen balls made above are not added to it here.
        gameManager.Balls = new();
        // Status later reads this private field back through the CueBall property.
        Set(gameManager, "_CueBall", cueBall);

        Make<NetworkObject>("PhysicsSceneSync").gameObject.AddComponent<PhysicsSceneSync>();
        var ui = Make<UIController>("UIController");
        // These are the only Button and Slider that the builders here create, so the shoot and
        // force commands reach them through Find.
        Set(ui, "button", ui.gameObject.AddComponent<Button>());
        Set(ui, "slider", ui.gameObject.AddComponent<Slider>());
        var caster = Make<SphereCaster>("SphereCaster");
        caster.UseCamera = true;
        caster.sphereRadius = 0.05f;
        caster.maxDistance = 50;
        // Shift binds tighter than |, so this gives 256 | 512 = 768, the table and ball layers
        // together.
        caster.layerMask = 1 << TableLayer | 1 << BallLayer;
        var camera = Make<Camera>("Main Camera");
        // The MainCamera tag is what lets Camera.main return this camera.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 10, 0);
        // Pitching 90 degrees about x turns the camera's forward axis to point down, so from y 10
        // it sees the table from above.
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
    }

    private static Ball MakeBall<T>(string name, Vector3 position) where T : Ball
    {
        var body = Make<Rigidbody>(name);
        // The balls start kinematic, so the physics simulation does not move them until they are
        // made non-kinematic.
        body.isKinematic = true;
        body.linearDamping = body.angularDamping = 2;
        body.transform.position = position;
        body.gameObject.layer = BallLayer;
        body.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        body.gameObject.AddComponent<NetworkObject>();
        // T is added last, after the Rigidbody, collider and NetworkObject. The declared return
        // type is Ball, so callers that need the subtype must cast, as GamePlay does for the cue
        // ball.
        return body.gameObject.AddComponent<T>();
    }
}
