using System;
using System.Collections;
using System.Collections.Generic;
using FishNet.Connection;
using FishNet.Object;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenvotix
{
    /// <summary>
    /// Runs one match per scene. The first player added becomes red and starts the turn, the second
    /// becomes green, and any later player is only moved to the spawn point. Once 16 balls are
    /// listed, they are made non-kinematic and the current player receives network ownership of all
    /// of them. A shot calls OnPlayerShoot, which blocks further shots and polls until the cue ball
    /// stops. EndTurn then strips ownership, switches player and starts the next turn. FindInScene
    /// picks the manager of one scene, since several match scenes can be loaded at once.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private IPlayerController playerRed;
        private IPlayerController playerGreen;
        /// <summary>
        /// Whose turn it is; stays null until the first player is added.
        /// </summary>
        private IPlayerController currentPlayer;

        public Transform SpawPoint;

        public List<Ball> Balls;

        public CueBall CueBall => _CueBall;

        [SerializeField]
        private CueBall _CueBall;

        /// <summary>
        /// Set true at every turn start and false on a shot, so one shot counts per turn.
        /// </summary>
        public bool canPlayerShoot = false;

        private void Start()
        {
            Debug.Log("Game Manager iniciado. Aguardando conexões...");
        }

        /// <summary>
        /// The manager of the match held in the given scene, or null.
        /// </summary>
        public static GameManager FindInScene(Scene scene)
        {
            // Only one manager per scene is expected; with none, Array.Find returns null.
            return Array.Find(FindObjectsByType<GameManager>(FindObjectsSortMode.None), manager => manager.gameObject.scene == scene);
        }

        private void FixedUpdate()
        {

        }

        public bool IsMyTurn(NetworkConnection owner)
        {
            // Requires a current player; before any player is added, currentPlayer is null and
            // this call throws.
            return owner == currentPlayer.GetNetworkConnection();
        }

        private void GiveOwnership(NetworkConnection newOwner)
        {
            foreach (var ball in Balls)
            {
                // Ownership is what lets a client's owner-side code, such as the cue ball drag,
                // act on these balls.
                ball.NetworkObject.GiveOwnership(newOwner);
            }
        }

        private void RemoveOwnership()
        {
            foreach (var ball in Balls)
            {
                ball.NetworkObject.RemoveOwnership(false);
            }
        }


        public void AddPlayer(IPlayerController player)
        {
            Debug.Log("Jogador conectado: " + player.GetPlayerName());

            // Runs before the slot checks, so a third player is moved too but gets no slot.
            player.GetGameObject().transform.position = SpawPoint.transform.position;

            if (playerRed == null && playerGreen == null)
            {
                playerRed = player;
                playerRed.SpawnPlayer();
                currentPlayer = player;
                // Started once, with the first player, so StartTurn runs once when 16 balls exist.
                StartCoroutine(PrepareBalls());
            }
            else if (playerRed != null && playerGreen == null)
            {
                playerGreen = player;
                playerGreen.SpawnPlayer();
            }
        }

        IEnumerator PrepareBalls()
        {
            Debug.Log("Esperando Balls");
            // The check is evaluated once per frame and passes only at exactly 16 balls.
            yield return new WaitUntil(() => Balls.Count == 16);
            foreach (var ball in Balls)
            {
                // The balls join the physics simulation only now, just before the first turn.
                ball.SetIsKinematic(false);
            }

            StartTurn();
        }
        private void StartTurn()
        {
            GiveOwnership(currentPlayer.GetNetworkConnection());
            canPlayerShoot = true;
        }

        public void EndTurn()
        {
            RemoveOwnership();
            // With only red assigned, the turn stays with red.
            currentPlayer = currentPlayer == playerRed && playerGreen != null ? playerGreen : playerRed;

            // Gives the new current player ownership and re-enables shooting.
            StartTurn();
        }

        public void OnPlayerShoot()
        {
            if (!canPlayerShoot)
            {
                return;
            }

            Debug.Log($"{currentPlayer.GetPlayerName()} deu uma tacada.");
            // Cleared before the coroutine starts, so a second shot while the ball rolls is
            // ignored.
            canPlayerShoot = false;
            // Verifica se a bola branca parou antes de mudar de turno
            StartCoroutine(CheckWhiteBallStopped());
        }

        private IEnumerator CheckWhiteBallStopped()
        {
            // An impulse from AddForce takes effect at the next physics step, so checking at once
            // could still see the ball at rest and end the turn immediately.
            yield return new WaitForSeconds(0.2f);
            // Espera até que a bola branca pare
            while (true)
            {
                if (CueBall.IsStopped())
                {
                    Debug.Log("Bola branca parou. Mudando de turno...");
                    EndTurn();
                    yield break;
                }
                // Polling every 0.1 s after the first 0.2 s means a ball that stops at 1.35 s is
                // noticed at the 1.4 s check.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
