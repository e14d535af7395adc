/*
 * Singleton that instantiates each configured manager prefab as its own child in Awake and later
 * looks managers up by interface.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenvotix
{
    /// <summary>
    /// The negative execution order makes this Awake run before scripts left at the default order.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public class GameController : DontDestroyableMonoBehaviourSingleton<GameController>, IGameController
    {
        [Header("Prefab Managers")]
        [SerializeField] private GameObject[] managersPrefab;
        
        private readonly List<GameObject> managersGO = new();

        protected override void Awake()
        {
            base.Awake();

            foreach (var item in managersPrefab)
            {
                managersGO.Add(Instantiate(item, transform));
            }
        }

        public T GetComponentManager<T>() where T : class
        {
            if (!typeof(T).IsInterface)
                throw new System.InvalidOperationException($"O tipo '{typeof(T).Name}' deve ser uma interface.");

            // Returns the first component implementing T, checking instances in prefab order, or
            // null if none has one.
            return managersGO.Select(item => item.GetComponent<T>()).FirstOrDefault(component => component != null);
        }
    }
}
