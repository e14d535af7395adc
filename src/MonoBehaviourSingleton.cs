/*
 * Gives a component type one static instance: the first object to awake claims it and any later
 * duplicate destroys its own game object, while the second class also keeps the claimed object
 * across scene loads.
 */
using UnityEngine;

[DisallowMultipleComponent]
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
{
   private static T instance;

   public static T Instance => instance;

   protected virtual void Awake()
   {
      if (Instance != null && Instance != this)
      {
         // The whole game object goes, not just this component, and the early return leaves the
         // existing instance in place.
         Destroy(gameObject);
         return;
      }

      instance = (T)this;
   }
}

[DisallowMultipleComponent]
public abstract class DontDestroyableMonoBehaviourSingleton<T> : MonoBehaviourSingleton<T> where T : MonoBehaviourSingleton<T>
{
   protected override void Awake()
   {
      base.Awake();
      DontDestroyOnLoad(this);
   }
}
