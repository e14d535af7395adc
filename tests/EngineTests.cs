/*
 * Unit tests that build game objects in code, step them with Engine.Frame or Engine.Run and check
 * the game's components. Parallel runs are turned off because the engine and Input keep static
 * state that concurrent tests would share. Near is reused by GameTests through a using static
 * import.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Game;
using UnityEngine;
using Xunit;
using Zenvotix;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Engine.Quit runs before each one.
    /// </summary>
    public EngineTests() => Engine.Quit();

    /// <summary>
    /// Compares by the length of the difference, because computed floats rarely match exactly and
    /// the stub Vector3 has no approximate equality.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void ArrangeTrianglePlacesThreeObjectsAndIgnoresAnotherCount()
    {
        var objects = Enumerable.Range(0, 4).Select(i => new GameObject("Ball" + i).transform).ToArray();
        var triangle = new GameObject("Triangle").AddComponent<ArrangeTriangle>();
        triangle.objectsToArrange = objects.Take(3).ToArray();
        triangle.center = new Vector3(1, 2, 3);
        triangle.radius = 2;
        new GameObject("Single").AddComponent<ArrangeTriangle>().objectsToArrange = objects.Skip(3).ToArray();
        Engine.Frame();
        // With center (1, 2, 3) and radius 2, the corners are center + 2·(cos a, 0, sin a) for a =
        // 0°, 120° and 240°. That gives (3, 2, 3), (0, 2, 3 + √3) and (0, 2, 3 − √3).
        Near(new Vector3(3, 2, 3), objects[0].position);
        Near(new Vector3(0, 2, 3 + MathF.Sqrt(3)), objects[1].position);
        Near(new Vector3(0, 2, 3 - MathF.Sqrt(3)), objects[2].position);
        // The fourth object went to an ArrangeTriangle with a single entry, so it must stay at the
        // origin where new objects start.
        Assert.Equal(Vector3.zero, objects[3].position);
    }

    private class Single : MonoBehaviourSingleton<Single>
    {
    }

    [Fact]
    public void MonoBehaviourSingletonKeepsTheFirstInstance()
    {
        var first = new GameObject("First").AddComponent<Single>();
        var later = new GameObject("Later").AddComponent<Single>();
        Assert.Same(first, Single.Instance);
        // The C# reference is still set, so Assert.Null would fail. The overloaded == reports a
        // destroyed Object as null, which shows that the later component and its game object were
        // destroyed.
        Assert.True(later == null);
        Assert.True(later.gameObject == null);
    }

    private class Counter : Singleton<Counter>
    {
        public static int made;

        private Counter() => made++;
    }

    [Fact]
    public void SingletonMakesItsInstanceOnFirstUse()
    {
        // made is static and lasts between tests, so this holds only while no earlier test has
        // used Counter.Instance.
        Assert.Equal(0, Counter.made);
        Assert.Same(Counter.Instance, Counter.Instance);
        Assert.Equal(1, Counter.made);
    }

    [Fact]
    public void GameControllerHandsOutManagersByInterface()
    {
        Program.Start();
        IGameController controller = GameController.Instance;
        var input = Assert.IsType<InputManager>(controller.GetComponentManager<IInputManager>());
        Assert.IsType<ConnectionManager>(controller.GetComponentManager<IConnectionManager>());
        Assert.IsType<Zenvotix.SceneManager>(controller.GetComponentManager<ISceneManager>());
        Assert.Throws<InvalidOperationException>(() => controller.GetComponentManager<InputManager>());
        // Reads the private action set by reflection, so the test can check that deactivating the
        // game object disables it.
        var actions = (InputSystem_Actions)typeof(InputManager).GetField("inputSystemActions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(input);
        Assert.True(actions.enabled);
        input.gameObject.SetActive(false);
        Assert.False(actions.enabled);
    }

    [Fact]
    public void SerializableDictionaryFindsTheFirstValueOfAKey()
    {
        var dictionary = new SerializableDictionary<string, int>();
        dictionary.Add("red", 1);
        // A repeated key is accepted, and lookup returns the value added first. A missing key
        // gives false and the default 0.
        dictionary.Add("red", 2);
        Assert.True(dictionary.TryGetValue("red", out var value));
        Assert.Equal(1, value);
        Assert.False(dictionary.TryGetValue("green", out value));
        Assert.Equal(0, value);
    }

    [Fact]
    public void TimerIsTrueAfterTheWaitAndFalseWhenCancelled()
    {
        var source = new CancellationTokenSource();
        var timer = UniTaskUtils.Timer(0.5f).GetAwaiter();
        var cancelled = UniTaskUtils.Timer(0.5f, source).GetAwaiter();
        // 0.4 s is short of the 0.5 s wait, and 0.2 s more passes it. The token cancelled in
        // between makes the second timer end with false.
        Engine.Run(0.4f);
        Assert.False(timer.IsCompleted);
        source.Cancel();
        Engine.Run(0.2f);
        Assert.True(timer.GetResult());
        Assert.False(cancelled.GetResult());
    }

    [Fact]
    public void BallIsStoppedOnlyOnceItsBodyHasSlowed()
    {
        var body = new GameObject("Ball").AddComponent<Rigidbody>();
        // Each fixed step divides velocity by 1 + 2·step, so a 4 s run cuts the speed to roughly
        // e^-8 of its start when the step is small.
        body.linearDamping = 2;
        var ball = body.gameObject.AddComponent<Ball>();
        Engine.Frame();
        Assert.True(ball.IsStopped());
        body.linearVelocity = new Vector3(1, 0, 0);
        Engine.Frame();
        Assert.False(ball.IsStopped());
        Assert.True(body.transform.position.x > 0);
        Engine.Run(4);
        Assert.True(ball.IsStopped());
    }

    [Fact]
    public void LocalStorageLoadsASavedValueUntilItIsRemoved()
    {
        // A TestLocalStorage exists only after Program.Start. A removed key loads as an empty
        // string, not null.
        Program.Start();
        var storage = UnityEngine.Object.FindAnyObjectByType<TestLocalStorage>();
        storage.Save("best", "42");
        Assert.Equal("42", storage.Load("best"));
        storage.Remove("best");
        Assert.Equal("", storage.Load("best"));
    }
}
