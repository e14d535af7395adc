/*
 * Loads match scenes and routes players into them. SceneData pairs a scene name and handle with a
 * ConnectionManager. CreateBarSceneConn loads a stacked copy of the gameplay scene with its own 3D
 * physics for a group of connections and carries each connection's first object along. Whenever a
 * registered player's connection is added to a scene, the presence handler passes that player to
 * the scene's GameManager, which assigns match slots. The event subscription made in Awake is
 * removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using FishNet;
using FishNet.Connection;
using FishNet.Managing.Scened;
using FishNet.Object;
using GameKit.Dependencies.Utilities.Types;
using UnityEngine;


namespace Zenvotix
{
    [Serializable]
    public struct SceneData
    {
        [SerializeField][Scene]public string Name;
        public int handle;
        public ConnectionManager ConnectionManager;

        public  SceneData(string _name , int _handle , ConnectionManager _connectionManager)
        {
            Name = _name;
            handle = _handle;
            ConnectionManager = _connectionManager;
        }
    }
    
    public class SceneManager : MonoBehaviour, ISceneManager
    {
        public List<SceneData> ScenesLoaded = new();
        private void Awake()
        {
            // Needs the network manager ready in Awake; a known player joining a scene is forwarded
            // to that scene's GameManager.
            InstanceFinder.SceneManager.OnClientPresenceChangeStart += SceneManager_OnClientPresenceChangeStart;
        }

        private void OnDestroy()
        {
            // The network scene manager may already be gone when this object is destroyed; the
            // warning replaces the unsubscribe in that case.
            if (InstanceFinder.SceneManager == null)
            {
                Debug.LogWarning("InstanceFinder.SceneManager is null.");
                return;
            }
            InstanceFinder.SceneManager.OnClientPresenceChangeStart -= SceneManager_OnClientPresenceChangeStart;
        }

        private void SceneManager_OnClientPresenceChangeStart(ClientPresenceChangeEventArgs args)
        {
            // Connections not registered as players, and players leaving a scene, are ignored.
            var controller = GameController.Instance.GetComponentManager<IConnectionManager>().GetPlayerController(args.Connection.ClientId);
            // Connections not registered as players, and players leaving a scene, are ignored;
            // only arrivals reach a match.
            if (controller == null || !args.Added)
            {
                return;
            }
            // The joined scene must contain a GameManager, because FindInScene returns null
            // otherwise.
            GameManager.FindInScene(args.Scene).AddPlayer(controller);
        }

        public void CreateGamePlayScene()
        {
            var lookup = new SceneLookupData("GamePlayScene");
            // Stacking lets every call make a separate copy of the scene, local 3D physics gives
            // each copy its own simulation, and the copy unloads automatically once unused.
            var sceneLoadData = new SceneLoadData(lookup)
            {
                Options = new LoadOptions()
                {
                    AutomaticallyUnload = true,
                    AllowStacking = true,
                    LocalPhysics = UnityEngine.SceneManagement.LocalPhysicsMode.Physics3D
                },
                ReplaceScenes = ReplaceOption.All
            };

            InstanceFinder.SceneManager.LoadConnectionScenes(sceneLoadData);
        }

        public void CreateBarSceneConn(List<NetworkConnection> grupo)
        {
            List<NetworkObject> movedPlayers = new List<NetworkObject>();

            for (int i = 0; i < grupo.Count; i++)
            {
                // Each connection's first object travels with it into the new scene.
                movedPlayers.Add(grupo[i].FirstObject);
            }

            var lookupData = new SceneLookupData("GamePlayScene");

            // Replacing all scenes moves the group out of whatever scenes they were in, and the
            // new scene is requested as the active one.
            var sceneLoadData = new SceneLoadData(lookupData)
            {
                Options = new LoadOptions()
                {
                    AutomaticallyUnload = true,
                    AllowStacking = true,
                    LocalPhysics = UnityEngine.SceneManagement.LocalPhysicsMode.Physics3D
                },
                MovedNetworkObjects = movedPlayers.ToArray(),
                ReplaceScenes = ReplaceOption.All,
                PreferredActiveScene = new PreferredScene(lookupData, null)
            };

            // Adding the group's connections to the scene raises the presence events handled
            // above, so each player reaches the new scene's GameManager.
            InstanceFinder.SceneManager.LoadConnectionScenes(grupo.ToArray(), sceneLoadData);


        }
    }
}
