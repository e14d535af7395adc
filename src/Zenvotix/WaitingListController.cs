/*
 * Keeps the server's queue of players waiting for a match. Players join and leave through
 * AddConnection and RemoveConnection as their objects spawn and despawn. Every 2 seconds,
 * PairPlayers takes two waiting players and asks the scene manager to load a match scene for their
 * connections, then drops both from the queue. Only a server or host keeps this object; a
 * client-only instance destroys itself in Start. Its execution order of -100 runs it before
 * components with the default order.
 */
using System.Collections.Generic;
using System.Linq;
using FishNet;
using UnityEngine;

namespace Zenvotix
{
    [DefaultExecutionOrder(-100)]

    public class WaitingListController : MonoBehaviourSingleton<WaitingListController>
    {
        private readonly Dictionary<int, IPlayerController> playersById = new();
        /// <summary>
        /// Holds the same players as the dictionary, as concrete PlayerController objects, and is
        /// updated with it.
        /// </summary>
        private readonly List<PlayerController> players = new List<PlayerController>();

        private void Start()
        {

            if (InstanceFinder.IsServerStarted)
            {
                // The first attempt comes after 2 seconds, then one every 2 seconds.
                InvokeRepeating(nameof(PairPlayers), 2f, 2f);
            }
            else if (InstanceFinder.IsClientStarted)
            {
                // Only the server, including a host, keeps the queue; a client-only instance destroys it.
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (InstanceFinder.IsServerStarted)
            {
                // Destroying the queue on a server also stops the server; a client-only instance
                // skips this.
                InstanceFinder.ServerManager.StopConnection(true);
                CancelInvoke(nameof(PairPlayers));
            }
        }

        internal void AddConnection(int clientId, IPlayerController playerController)
        {
            // Throws on an id that is already queued, before the list is touched.
            playersById.Add(clientId, playerController);
            players.Add((PlayerController)playerController);
        }

        internal void RemoveConnection(int clientId)
        {
            if (playersById.TryGetValue(clientId, out IPlayerController player))
            {
                playersById.Remove(clientId);
                players.Remove((PlayerController)player);
                Debug.Log($"Player with ID {clientId} removed successfully.");
            }
            else
            {
                Debug.Log($"Player with ID {clientId} not found.");
            }
        }

        private void PairPlayers()
        {
            if (playersById.Count < 2)
            {
                return;
            }

            // Dictionary enumeration order is not specified, so the two chosen are not guaranteed
            // to be the two who waited longest.
            List<IPlayerController> playerToRemove = playersById.Values.Take(2).ToList();

            ISceneManager scenes = GameController.Instance.GetComponentManager<ISceneManager>();

            if (scenes != null)
            {
                var connections = playerToRemove.Select(player => player.GetNetworkConnection()).ToList();

                scenes.CreateBarSceneConn(connections);
            }
            else
            {
                Debug.LogError("ISceneManager not found. Cannot create scene.");
                // Returning here before the removals keeps both players queued, so the next call
                // tries again.
                return;
            }

            foreach (var player in playerToRemove)
            {
                players.Remove(player as PlayerController);
                // The connection's ClientId matches the OwnerId they were added under, because
                // GetNetworkConnection returns the owner.
                playersById.Remove(player.GetNetworkConnection().ClientId);
            }

            Debug.Log("Removed 2 players from the waiting list.");
        }
    }
}
