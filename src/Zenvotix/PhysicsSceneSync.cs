/*
 * Steps a scene's local physics in time with the network tick. When the network starts, an
 * instance checks whether its scene has its own 3D or 2D physics scene, separate from the default.
 * If so, and no other instance has already claimed that scene, it subscribes to the TimeManager's
 * pre-physics event and simulates the scene there with the tick delta.
 */
using System.Collections.Generic;
using FishNet.Object;
using UnityEngine;

namespace Zenvotix
{
    public class PhysicsSceneSync : NetworkBehaviour
    {
        /// <summary>
        /// Static and keyed by scene handle, so each scene is stepped by only one instance per
        /// tick; stepping it twice would run its physics at double speed.
        /// </summary>
        private static HashSet<int> _synchronizedScenes = new HashSet<int>();

        [SerializeField]
        private bool _synchronizePhysics2D = false;

        [SerializeField]
        private bool _synchronizePhysics = false;

        public override void OnStartNetwork()
        {
            //Can already exist.
            int sceneHandle = gameObject.scene.handle;
            // An instance that returns here keeps its serialized flags, so its stop callback acts
            // only if those were set.
            if (_synchronizedScenes.Contains(sceneHandle))
                return;

            // These flags are overwritten here, whatever was set in the inspector.
            _synchronizePhysics = gameObject.scene.GetPhysicsScene() != Physics.defaultPhysicsScene;
            _synchronizePhysics2D = gameObject.scene.GetPhysicsScene2D() != Physics2D.defaultPhysicsScene;

            if (_synchronizePhysics || _synchronizePhysics2D)
            {
                _synchronizedScenes.Add(sceneHandle);
                TimeManager.OnPrePhysicsSimulation += TimeManager_OnPrePhysicsSimulation;
            }
        }

        public override void OnStopNetwork()
        {
            if (_synchronizePhysics || _synchronizePhysics2D)
            {
                _synchronizedScenes.Remove(gameObject.scene.handle);
                TimeManager.OnPrePhysicsSimulation -= TimeManager_OnPrePhysicsSimulation;
            }
        }

        private void TimeManager_OnPrePhysicsSimulation(float delta)
        {
            // Unity simulates only the default physics scene on its own, so local scenes have to
            // be stepped by hand.
            if (_synchronizePhysics)
                gameObject.scene.GetPhysicsScene().Simulate(delta);
            if (_synchronizePhysics2D)
                gameObject.scene.GetPhysicsScene2D().Simulate(delta);
        }
    }
}
