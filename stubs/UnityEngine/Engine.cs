// Stand-in for the Unity engine's player loop and scenes (UnityEngine, UnityEngine.SceneManagement):
// lifecycle calls in DefaultExecutionOrder, one fixed step of 0.02 s a frame, coroutines and a list
// of named scenes that the start registers. Engine is this stand-in's own handle for the start and
// the tests: they run frames, build prefabs and quit through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FixedStep = 0.02f;

        internal static readonly List<GameObject> objects = new();
        internal static bool building;
        internal static Scene buildScene;
        internal static double time;
        private static int frameCount;
        private static readonly List<Routine> routines = new();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        public static void Frame()
        {
            frameCount++;
            time += FixedStep;
            CallAll("Start", component => !component.started && (component.started = true));
            CallAll("FixedUpdate", component => component.started);
            Physics.defaultPhysicsScene.Simulate(FixedStep);
            CallAll("Update", component => component.started);
            foreach (var routine in routines.ToList())
            {
                if (routine.owner?.destroyed == true)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frameCount && routines.Contains(routine) && routine.ready())
                {
                    Step(routine);
                }
            }
            CallAll("LateUpdate", component => component.started);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (var frames = (int)Math.Round(seconds / FixedStep); frames > 0; frames--)
            {
                Frame();
            }
        }

        /// <summary>
        /// Destroys every object, scene by scene in load order, the DontDestroyOnLoad scene last.
        /// </summary>
        public static void Quit()
        {
            foreach (var root in objects.Where(o => o.transform.parent == null).OrderBy(o => o.scene == SceneManager.dontDestroyOnLoad).ToList())
            {
                Destroy(root);
            }
            objects.Clear();
            routines.Clear();
            SceneManager.Reset();
            Input.Reset();
        }

        /// <summary>
        /// Objects made by build stay outside every scene: no lifecycle calls, no Find finds them.
        /// </summary>
        public static T Prefab<T>(Func<T> build) where T : Object
        {
            T prefab = null;
            Build(null, () => prefab = build());
            return prefab;
        }

        internal static void Build(Scene scene, Action build)
        {
            var (previousBuilding, previousScene) = (building, buildScene);
            (building, buildScene) = (true, scene);
            try
            {
                build();
            }
            finally
            {
                (building, buildScene) = (previousBuilding, previousScene);
            }
            if (scene != null && !building)
            {
                Activate(objects.Where(o => o.scene == scene));
            }
        }

        internal static void Activate(IEnumerable<GameObject> gameObjects)
        {
            foreach (var component in Ordered(gameObjects.SelectMany(o => o.components)))
            {
                if (component.destroyed || !component.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!component.awoken)
                {
                    component.awoken = true;
                    Call(component, "Awake");
                }
                if (!component.enabledCalled && !component.destroyed)
                {
                    component.enabledCalled = true;
                    Call(component, "OnEnable");
                }
            }
        }

        internal static void Disable(IEnumerable<Component> components)
        {
            foreach (var component in components.Where(c => c.enabledCalled).ToList())
            {
                component.enabledCalled = false;
                Call(component, "OnDisable");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            var gameObject = obj as GameObject;
            var components = gameObject?.Hierarchy.SelectMany(o => o.components).ToList() ?? new List<Component> { (Component)obj };
            Disable(components);
            foreach (var component in components)
            {
                if (component.awoken)
                {
                    Call(component, "OnDestroy");
                }
                component.destroyed = true;
            }
            if (gameObject == null)
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
                return;
            }
            foreach (var destroyed in gameObject.Hierarchy.ToList())
            {
                destroyed.destroyed = true;
                objects.Remove(destroyed);
            }
            gameObject.transform.SetParent(null);
        }

        internal static void Call(Component component, string name)
        {
            var key = (component.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[key] = method;
            }
            try
            {
                method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps, string invoke = null)
        {
            var routine = new Routine { owner = owner, steps = steps, invoke = invoke };
            routines.Add(routine);
            Step(routine);
        }

        internal static void StopRoutines(MonoBehaviour owner, string invoke) => routines.RemoveAll(r => r.owner == owner && r.invoke == invoke);

        private static void CallAll(string name, Func<Component, bool> when)
        {
            foreach (var component in Ordered(objects.SelectMany(o => o.components)))
            {
                if (!component.destroyed && component.gameObject.activeInHierarchy && when(component))
                {
                    Call(component, name);
                }
            }
        }

        private static List<Component> Ordered(IEnumerable<Component> components)
        {
            return components.OrderBy(c => c.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToList();
        }

        /// <summary>
        /// Runs the routine to its next yield; it resumes in a later frame, once its yield is met.
        /// </summary>
        private static void Step(Routine routine)
        {
            bool more;
            try
            {
                more = routine.steps.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                more = false;
            }
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            var end = time + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0) - 1e-4;
            routine.frame = frameCount;
            // In this stub, a yielded value other than WaitForSeconds or WaitUntil resumes on the
            // next frame. Unity waits for a yielded coroutine to finish and resumes after
            // WaitForFixedUpdate only at the fixed step.
            routine.ready = routine.steps.Current is WaitUntil until ? until.predicate : () => time >= end;
        }

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public string invoke;
            public int frame;
            public Func<bool> ready;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LocalPhysicsMode
    {
        None,
        Physics3D
    }

    /// <summary>
    /// Scene is a class in this stub, so an unset scene is null. In Unity, Scene is a struct whose
    /// default value is an invalid scene.
    /// </summary>
    public sealed class Scene
    {
        private static int lastHandle;
        private readonly PhysicsScene physicsScene;

        internal Scene(string name, LocalPhysicsMode localPhysicsMode)
        {
            this.name = name;
            handle = ++lastHandle;
            physicsScene = localPhysicsMode == LocalPhysicsMode.Physics3D ? new PhysicsScene(handle) : Physics.defaultPhysicsScene;
        }

        public string name { get; }
        public int handle { get; }

        public PhysicsScene GetPhysicsScene() => physicsScene;

        /// <summary>
        /// Every scene returns the default 2D physics scene in this stub. In Unity, a scene loaded
        /// with LocalPhysicsMode.Physics2D gets its own 2D physics scene.
        /// </summary>
        public PhysicsScene2D GetPhysicsScene2D() => Physics2D.defaultPhysicsScene;
    }

    public static class SceneManager
    {
        internal static Scene dontDestroyOnLoad;
        private static Scene activeScene;
        private static readonly Dictionary<string, Action> builders = new();

        /// <summary>
        /// The stand-in's scene list: build makes the scene's objects.
        /// </summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetActiveScene() => activeScene ??= new Scene("Untitled", LocalPhysicsMode.None);

        public static Scene LoadScene(string sceneName, LocalPhysicsMode localPhysicsMode)
        {
            // This stub builds the scene and runs Awake and OnEnable before returning. In Unity, a
            // scene requested with SceneManager.LoadScene finishes loading only in the next frame.
            var scene = new Scene(sceneName, localPhysicsMode);
            activeScene ??= scene;
            Engine.Build(scene, builders[sceneName]);
            return scene;
        }

        public static void MoveGameObjectToScene(GameObject gameObject, Scene scene) => gameObject.MoveTo(scene);

        internal static void Reset() => activeScene = dontDestroyOnLoad = null;
    }
}
