/*
 * Represents a connected player as a network object. On the server, spawning registers the player
 * with the connection manager and the waiting list under its owner id, and despawning removes it
 * from both. Through IPlayerController it exposes its game object, owner connection and a name
 * built from the owner id. SpawnPlayer creates the player's stick in the same match scene. The
 * input manager is looked up on first use and then cached.
 */
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;

namespace Zenvotix
{
    public class PlayerController : NetworkBehaviour, IPlayerController
    {
        private IInputManager inputManager;
        public StickHandlerOld PrefabStick;

        /// <summary>
        /// Written only by the server, through SetName, and replicated to clients.
        /// </summary>
        public readonly SyncVar<string> Name = new();
        public int ClientId { get; internal set; }

        public IInputManager InputManager
        {
            get
            {
                if (inputManager == null)
                {
                    // A null result is not cached, so the lookup runs again on the next read.
                    inputManager = GameController.Instance.GetComponentManager<IInputManager>();
                }
                return inputManager;
            }
        }

        public override void OnStartNetwork()
        {
            base.OnStartNetwork();

            // The registries exist only on the server; on a client this block is skipped.
            if (base.IsServerStarted)
            {
                // Both registries use Dictionary.Add, so a repeated owner id throws.
                GameController.Instance.GetComponentManager<IConnectionManager>().AddConnection(OwnerId, this);
                WaitingListController.Instance.AddConnection(OwnerId, this);
            }
        }

        public override void OnStopNetwork()
        {
            base.OnStopNetwork();

            if (base.IsServerStarted)
            {
                // The null-conditional skips removal when no connection manager is found.
                GameController.Instance.GetComponentManager<IConnectionManager>()?.RemoveConnection(OwnerId);
                WaitingListController.Instance.RemoveConnection(OwnerId);
            }
        }

        /// <summary>
        /// Called by the owning client and run on the server.
        /// </summary>
        [ServerRpc]
        private void SetName(string value)
        {
            Name.Value = value;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public NetworkConnection GetNetworkConnection()
        {
            return Owner;
        }

        public string GetPlayerName()
        {
            // For example, owner id 3 gives "Jogador3"; the synced Name is not used here.
            return "Jogador" + OwnerId;
        }

        /// <summary>
        /// The spawned stick is owned by this player's connection, so only that client gets
        /// owner-side input on it; it is spawned in this player's match scene.
        /// </summary>
        public void SpawnPlayer()
        {
            var prefab = Instantiate(PrefabStick, transform.position, transform.rotation);
            Spawn(prefab.gameObject, Owner, gameObject.scene);
        }
    }
}
