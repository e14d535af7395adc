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

    private static PlayerController[] Players => UnityEngine.Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None).OrderBy(p => p.OwnerId).ToArray();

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
        Assert.Null(connections.GetPlayerController(1));
        Assert.Equal(2, Lines.Count(line => line == "Player with ID 1 removed successfully."));
    }

    [Fact]
    public void WaitingPlayersArePairedIntoAMatchScene()
    {
        Program.Execute("connect");
        Program.Execute("wait 2.5");
        Assert.Null(UnityEngine.Object.FindAnyObjectByType<GameManager>());
        Program.Execute("connect");
        Program.Execute("wait 2");
        Assert.All(Players, player => Assert.Equal("GamePlayScene", player.gameObject.scene.name));
    }

    [Fact]
    public void MatchGivesTheFirstPlayerTheBallsOnceAllHaveRegistered()
    {
        var match = Match();
        var players = Players;
        Assert.Equal(16, match.Balls.Count);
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
        Program.Execute("wait 1");
        Assert.False(match.CueBall.IsStopped());
        Assert.Equal(0, match.CueBall.OwnerId);
        Program.Execute("wait 7");
        Assert.True(match.CueBall.IsStopped());
        Assert.Equal(1, match.CueBall.OwnerId);
        Assert.True(match.canPlayerShoot);
    }

    [Fact]
    public void PhysicsSceneSyncStepsALocalPhysicsSceneOncePerTick()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("GamePlayScene", LocalPhysicsMode.Physics3D);
        var body = UnityEngine.Object.FindAnyObjectByType<CueBall>().GetComponent<Rigidbody>();
        body.isKinematic = false;
        body.linearVelocity = new Vector3(1, 0, 0);
        var start = body.transform.position;
        Engine.Frame();
        Assert.Equal(start, body.transform.position);
        var sync = UnityEngine.Object.FindAnyObjectByType<PhysicsSceneSync>();
        sync.gameObject.AddComponent<PhysicsSceneSync>();
        InstanceFinder.ServerManager.Spawn(sync.gameObject);
        Engine.Frame();
        Near(start + new Vector3(Engine.FixedStep, 0, 0), body.transform.position, 1e-5f);
    }
}
