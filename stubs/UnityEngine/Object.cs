// Stand-in for the Unity engine (UnityEngine): objects, game objects and components, written from
// how src/ calls them. Engine.cs runs their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None
    }

    public class Object
    {
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // Any object is accepted here, and its topmost parent is moved. Unity applies
            // DontDestroyOnLoad only to root objects and warns for a child.
            var transform = (target as GameObject ?? ((Component)target).gameObject).transform;
            while (transform.parent != null)
            {
                transform = transform.parent;
            }
            transform.gameObject.MoveTo(SceneManager.dontDestroyOnLoad ??= new Scene("DontDestroyOnLoad", LocalPhysicsMode.None));
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        public static T FindFirstObjectByType<T>() where T : Object => FindAnyObjectByType<T>();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var transform = Root(original).transform;
            return Instantiate(original, transform.position, transform.rotation, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        /// <summary>
        /// Fresh components, so that field initializers run; public and [SerializeField] fields are
        /// copied, and references inside the copied hierarchy point at the copies.
        /// </summary>
        private static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var copy = Root(original).Copy(copies);
            copy.name += "(Clone)";
            foreach (var (source, target) in copies.Where(pair => pair.Key is Component and not Transform))
            {
                for (var type = source.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(source);
                        // Only these kinds of value are copied. A List<T> field keeps the clone's
                        // own initializer value, and an array is shared with the original, not
                        // duplicated. Unity's Instantiate serializes both, so the clone gets its
                        // own copies.
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && value is null or Object or ValueType or string or Array)
                        {
                            field.SetValue(target, value is Object reference && copies.TryGetValue(reference, out var mapped) ? mapped : value);
                        }
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.SetParent(parent);
            if (!Engine.building && copy.scene != null)
            {
                Engine.Activate(copy.Hierarchy);
            }
            return (T)copies[original];
        }

        private static GameObject Root(Object original) => original as GameObject ?? ((Component)original).gameObject;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene = Engine.building ? Engine.buildScene : SceneManager.GetActiveScene();
            if (scene != null)
            {
                Engine.objects.Add(this);
            }
        }

        public string name { get; set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene { get; private set; }
        public Transform transform { get; }
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<GameObject> Hierarchy => transform.children.SelectMany(child => child.gameObject.Hierarchy).Prepend(this);

        public void SetActive(bool value)
        {
            active = value;
            if (scene != null && !Engine.building)
            {
                if (value)
                {
                    Engine.Activate(Hierarchy);
                }
                else
                {
                    Engine.Disable(Hierarchy.SelectMany(o => o.components));
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            components.Add(component);
            if (scene != null && !Engine.building)
            {
                Engine.Activate(new[] { this });
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public override string ToString() => name;

        internal void MoveTo(Scene target)
        {
            foreach (var gameObject in Hierarchy)
            {
                gameObject.scene = target;
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (var component in components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in transform.children)
            {
                var childCopy = child.gameObject.Copy(copies);
                childCopy.transform.position = child.position;
                childCopy.transform.rotation = child.rotation;
                childCopy.transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledCalled, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();

        /// <summary>
        /// Position and rotation are world values with no local space, so moving or turning a
        /// parent leaves its children where they are. In Unity, children follow their parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent { get; private set; }
        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Transform target)
        {
            var direction = (target.position - position).normalized;
            rotation = Quaternion.Euler(-MathF.Asin(direction.y) * Mathf.Rad2Deg, MathF.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0);
        }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.MoveTo(newParent.gameObject.scene);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Debug.Log(message);

        /// <summary>
        /// Returns nothing here, while Unity's StartCoroutine returns a Coroutine that
        /// StopCoroutine can take.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.StartRoutine(this, Repeat(methodName, time, repeatRate), methodName);
        }

        public void CancelInvoke(string methodName) => Engine.StopRoutines(this, methodName);

        private IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            for (var wait = time; ; wait = repeatRate)
            {
                yield return new WaitForSeconds(wait);
                Engine.Call(this, methodName);
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) => this.order = order;

        public int order { get; }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// Warnings and errors print like plain logs, with no severity attached, unlike Unity's
        /// console.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine(message);

        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
