/*
 * Integration tests that play the game through Program.Execute commands such as connect, wait,
 * force, shoot, mouse and press. They check object state and whole lines written to the console.
 * The GameTests constructor redirects Console to a StringWriter before Program.Start, so every
 * Debug message the stub prints can be searched in Lines. AimTests instead connects two players
 * and waits 2.5 s, the same steps Match uses to form a match.
 */
using System;
using System.IO;
using System.Linq;
using FishNet;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenvotix;
using static EngineTests;

public class GameTests
{
    private readonly StringWriter output = new();

    public GameTests()
    {
        Engine.Quit();
        Console.SetOut(output);
        Program.Start();
    }

    private string[] Lines => output.ToString().Split(Environment.NewLine);

    /// <summary>
    /// Sorted by OwnerId, so index 0 holds owner 0 and index 1 holds owner 1 in these tests.
    /// </summary>
    private static PlayerController[] Players => UnityEngine.Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None).OrderBy(p => p.OwnerId).ToArray();

    /// <summary>
    /// A single waiting player gets no match, so two connections come before the wait. When several
    /// matches exist, it returns whichever GameManager is found first.
    /// </summary>
    private static GameManager Match()
    {
        Program.Execute("connect");
        Program.Execute("connect");
        Program.Execute("wait 2.5");
        return UnityEngine.Object.FindAnyObjectByType<GameManager>();
    }

    [Fact]
    public void FirstPlayerStartsTheHostAndLaterOnesAClient()
    {
        Program.Execute("connect");
        Assert.True(InstanceFinder.IsHostStarted);
        // Contains compares whole lines, so "Client" must be a line by itself; it appears only
        // after the second connect.
        Assert.Contains("Server", Lines);
        Assert.DoesNotContain("Client", Lines);
        Program.Execute("connect");
        Assert.Contains("Client", Lines);
        Assert.Equal(new[] { 0, 1 }, Players.Select(p => p.OwnerId));
    }

    [Fact]
    public void SetIpServerSetsTheClientAddress()
    {
        Program.Execute("ip game.local");
        Program.Execute("connect");
        Assert.Contains("game.local", Lines);
        Assert.Contains("Client 0 connected to game.local", Lines);
    }

    [Fact]
    public void PlayersRegisterUntilTheServerStops()
    {
        Program.Execute("connect");
        Program.Execute("connect");
        var connections = GameController.Instance.GetComponentManager<IConnectionManager>();
        Assert.Same(Players[1], connections.GetPlayerController(1));
        Engine.Quit();
        // After Engine.Quit the manager no longer knows player 1, and the removal message is
        // counted exactly rather than just found.
        Assert.Null(connections.GetPlayerController(1));
        Assert.Equal(2, Lines.Count(line => line == "Player with ID 1 removed successfully."));
    }

    [Fact]
    public void WaitingPlayersArePairedIntoAMatchScene()
    {
        Program.Execute("connect");
        Program.Execute("wait 2.5");
        // Waiting 2.5 s with one player creates no GameManager. After the second player connects,
        // 2 s is enough for both to be in GamePlayScene.
        Assert.Null(UnityEngine.Object.FindAnyObjectByType<GameManager>());
        Program.Execute("connect");
        Program.Execute("wait 2");
        Assert.All(Players, player => Assert.Equal("GamePlayScene", player.gameObject.scene.name));
    }

    [Fact]
    public void HostStartedBeforeTheQueueKeepsPairingPlayers()
    {
        // Starting the client connection directly, before any connect command, must still let the
        // queue form a match.
        InstanceFinder.ClientManager.StartConnection();
        Program.Execute("connect");
        Program.Execute("wait 2.5");
        Assert.NotNull(UnityEngine.Object.FindAnyObjectByType<GameManager>());
    }

    [Fact]
    public void EachMatchKeepsItsOwnBallsPlayersAndShots()
    {
        Match();
        Match();
        var matches = UnityEngine.Object.FindObjectsByType<GameManager>(FindObjectsSortMode.None);
        Assert.All(matches, match => Assert.Equal(16, match.Balls.Count));
        Assert.All(matches, match => Assert.True(match.canPlayerShoot));
        Program.Execute("force 8");
        Program.Execute("shoot");
        // A single shoot command leaves every match unable to shoot again.
        Assert.All(matches, match => Assert.False(match.canPlayerShoot));

        // A bar scene built from the first two players' connections must log the connect line for
        // Jogador0 twice.
        GameController.Instance.GetComponentManager<ISceneManager>().CreateBarSceneConn(Players.Take(2).Select(p => p.Owner).ToList());
        Program.Execute("wait 0.1");
        Assert.Equal(2, Lines.Count(line => line == "Jogador conectado: Jogador0"));
    }

    [Fact]
    public void MatchGivesTheFirstPlayerTheBallsOnceAllHaveRegistered()
    {
        var match = Match();
        var players = Players;
        Assert.Equal(16, match.Balls.Count);
        // All 16 balls belong to player 0's connection and are not kinematic, so the physics stub
        // moves them.
        Assert.All(match.Balls, ball => Assert.Same(players[0].Owner, ball.Owner));
        Assert.All(match.Balls, ball => Assert.False(ball.GetComponent<Rigidbody>().isKinematic));
        Assert.True(match.canPlayerShoot);
        Assert.All(players, player => Assert.Equal(match.SpawPoint.position, player.transform.position));
        Assert.Equal(new[] { 0, 1 }, UnityEngine.Object.FindObjectsByType<StickHandlerOld>(FindObjectsSortMode.None).Select(stick => stick.OwnerId));
    }

    [Fact]
    public void ShotMovesTheCueBallOnceAndOnlyInTurn()
    {
        var match = Match();
        var stick = UnityEngine.Object.FindAnyObjectByType<StickHandlerOld>();
        Program.Execute("force 8");
        Program.Execute("shoot");
        var velocity = match.CueBall.GetComponent<Rigidbody>().linearVelocity;
        // The cue ball must travel along the stick's forward. A second shoot then only logs that
        // the shot was already taken, and the shot itself is announced once.
        Near(stick.transform.forward, velocity.normalized);
        Assert.InRange(velocity.magnitude, 7, 8);
        Assert.Contains("Turno do oponente", Lines);
        Assert.DoesNotContain("Voce ja fez a Tacada", Lines);
        Program.Execute("shoot");
        Assert.Contains("Voce ja fez a Tacada", Lines);
        Assert.Single(Lines, line => line == "Jogador0 deu uma tacada.");
    }

    [Fact]
    public void TurnPassesOnceTheCueBallStops()
    {
        var match = Match();
        Program.Execute("force 8");
        Program.Execute("shoot");
        // One second in, the ball is still moving and owner 0 keeps it. Seven seconds later it has
        // stopped, passed to owner 1, and shooting is allowed again.
        Program.Execute("wait 1");
        Assert.False(match.CueBall.IsStopped());
        Assert.Equal(0, match.CueBall.OwnerId);
        Program.Execute("wait 7");
        Assert.True(match.CueBall.IsStopped());
        Assert.Equal(1, match.CueBall.OwnerId);
        Assert.True(match.canPlayerShoot);
    }

    [Fact]
    public void LonePlayerKeepsTheTurnAndALateSecondPlayerStartsNoExtraTurn()
    {
        Program.Execute("connect");
        // A match built from one connection. After the shot and 8 s, the turn stays with player 0.
        GameController.Instance.GetComponentManager<ISceneManager>().CreateBarSceneConn(new() { Players[0].Owner });
        Program.Execute("force 8");
        Program.Execute("shoot");
        Program.Execute("wait 8");
        var match = UnityEngine.Object.FindAnyObjectByType<GameManager>();
        Assert.Equal(0, match.CueBall.OwnerId);
        Assert.True(match.canPlayerShoot);
        Program.Execute("shoot");
        Program.Execute("connect");
        // The second player is moved into the match scene and added by hand while player 0's
        // second shot is in play. The next frame must not reopen shooting.
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(Players[1].gameObject, match.gameObject.scene);
        match.AddPlayer(Players[1]);
        Engine.Frame();
        Assert.False(match.canPlayerShoot);
    }

    [Fact]
    public void PhysicsSceneSyncStepsALocalPhysicsSceneOncePerTick()
    {
        // Physics3D gives the scene its own physics scene, which a frame does not step by itself.
        // The body therefore stays at start despite its velocity of 1 along x.
        UnityEngine.SceneManagement.SceneManager.LoadScene("GamePlayScene", LocalPhysicsMode.Physics3D);
        var body = UnityEngine.Object.FindAnyObjectByType<CueBall>().GetComponent<Rigidbody>();
        body.isKinematic = false;
        body.linearVelocity = new Vector3(1, 0, 0);
        var start = body.transform.position;
        Engine.Frame();
        Assert.Equal(start, body.transform.position);
        var sync = UnityEngine.Object.FindAnyObjectByType<PhysicsSceneSync>();
        // A second PhysicsSceneSync is added and the object is spawned on the server, yet only one
        // step may run per tick.
        sync.gameObject.AddComponent<PhysicsSceneSync>();
        InstanceFinder.ServerManager.Spawn(sync.gameObject);
        Engine.Frame();
        // Simulate moves the position before it damps the velocity. One step with velocity (1, 0,
        // 0) therefore shifts x by exactly FixedStep, whatever the body's damping.
        Near(start + new Vector3(Engine.FixedStep, 0, 0), body.transform.position, 1e-5f);
    }
}

public class AimTests
{
    public AimTests()
    {
        Engine.Quit();
        Program.Start();
        Program.Execute("connect");
        Program.Execute("connect");
        Program.Execute("wait 2.5");
    }

    private static CueBall CueBall => UnityEngine.Object.FindAnyObjectByType<CueBall>();

    [Fact]
    public void DragTurnsTheStickAroundTheCueBallUnlessItWouldCollide()
    {
        var stick = UnityEngine.Object.FindAnyObjectByType<StickHandlerOld>().transform;
        Program.Execute("mouse 0 0");
        Program.Execute("press");
        Program.Execute("mouse 100 0");
        var yaw = 50 * Mathf.Deg2Rad;
        // A 100 pixel drag reads Mouse X as 100 × 0.1 = 10, which must turn the stick 50° about
        // the cue ball. The stick stays at offset −1.5·(sin 50°, 0, cos 50°).
        Near(new Vector3(-1.5f * MathF.Sin(yaw), 0, -1.5f * MathF.Cos(yaw)), stick.position - CueBall.transform.position);
        Program.Execute("mouse 100 -1000");
        // A 1000 pixel downward drag is limited, so the stick rises only to 1.5·sin 30° above the
        // ball. Its distance stays 1.5, compared to three decimals.
        Assert.Equal(1.5f * MathF.Sin(30 * Mathf.Deg2Rad), stick.position.y - CueBall.transform.position.y, 3);
        Assert.Equal(1.5f, (stick.position - CueBall.transform.position).magnitude, 3);

        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.gameObject.layer = Program.TableLayer;
        // A 4 × 4 × 4 box on the table layer is centred on the cue ball. The next turn would put
        // the stick inside it, so the stick must not move.
        wall.size = new Vector3(4, 4, 4);
        wall.transform.position = CueBall.transform.position;
        var before = stick.position;
        Program.Execute("mouse 300 0");
        Assert.Equal(before, stick.position);
    }

    [Fact]
    public void OwnerDragsTheCueBallOnlyInsideTheTableArea()
    {
        // Width of one pixel at 10 units from the camera, taken from the stub's ScreenPointToRay:
        // the ray's x slope per pixel is tan 30° · 1920/1080 / 960.
        var metres = MathF.Tan(30 * Mathf.Deg2Rad) * 1920 / 1080 * 10 / 960;
        Program.Execute("mouse 1056 540");
        Program.Execute("press");
        // Pressing at x = 1056, which is 96 pixels right of centre, places the cue ball 96 pixel
        // widths to the right. Moving to 1140 must leave it there.
        var placed = new Vector3(96 * metres, 0, 0);
        Near(placed, CueBall.transform.position);
        Program.Execute("mouse 1140 540");
        Near(placed, CueBall.transform.position);
    }

    [Fact]
    public void SphereCasterKeepsTheObjectUnderTheMouse()
    {
        var caster = UnityEngine.Object.FindAnyObjectByType<SphereCaster>();
        // Pixel (960, 303) is on the centre column below the middle of the screen, where the cast
        // must find the cue ball. At (0, 0) nothing is hit, and the private hit distance falls
        // back to maxDistance.
        Program.Execute("mouse 960 303");
        Assert.Same(CueBall.gameObject, caster.currentHitObject);
        Program.Execute("mouse 0 0");
        Assert.Null(caster.currentHitObject);
        Assert.Equal(caster.maxDistance, typeof(SphereCaster).GetField("currentHitDistance", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(caster));

        foreach (var camera in UnityEngine.Object.FindObjectsByType<Camera>(FindObjectsSortMode.None))
        {
            camera.tag = "Untagged";
        }
        // With no camera tagged MainCamera, Camera.main is null. Euler(0, 180, 0) turns the
        // caster's forward from (0, 0, 1) to (0, 0, −1), and the cue ball must then be found
        // without the camera.
        caster.UseCamera = false;
        caster.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Frame();
        Assert.Same(CueBall.gameObject, caster.currentHitObject);
    }
}
