/*
 * Keeps the server's registered players by client id, alongside a list of the same players as
 * concrete PlayerController objects. AddConnection and RemoveConnection update both together, and
 * GetPlayerController is the id lookup used by other managers.
 */
using System;
using System.Collections.Generic;
using FishNet.Connection;
using UnityEngine;


namespace Zenvotix
{
    public class ConnectionManager : MonoBehaviour, IConnectionManager
    {
        public Dictionary<int, IPlayerController> players = new Dictionary<int, IPlayerController>();
        /// <summary>
        /// Mirrors the dictionary's values; every stored player must be a PlayerController for the
        /// casts in Add and Remove to succeed.
        /// </summary>
        public List<PlayerController> visuPLayer = new List<PlayerController>();

        public Action<int, IPlayerController> OnPlayer;

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        private void OnChangeOnPlayer(int clientId, IPlayerController controller)
        {
        }


        public void AddConnection(int id, IPlayerController player)
        {
            // Dictionary.Add throws on an id already present, before the list is touched.
            players.Add(id, player);
            visuPLayer.Add((PlayerController)player);
        }

        public void RemoveConnection(int id)
        {
            if (players.TryGetValue(id, out var player))
            {
                players.Remove(id);
                visuPLayer.Remove((PlayerController)player);
                Debug.Log($"Player with ID {id} removed successfully.");
            }
            else
            {
                Debug.Log($"Player with ID {id} not found.");
            }
        }


        public IPlayerController GetPlayerController(int id)
        {
            // An unknown id leaves controller at its default, so the caller gets null.
            players.TryGetValue(id, out var controller);
            return controller;
        }
    }
}
