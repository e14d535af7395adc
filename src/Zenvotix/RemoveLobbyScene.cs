/*
 * Declares a component holding a lobby scene name constant; its default execution order of 1000
 * runs it after components with lower order.
 */
using FishNet.Connection;
using FishNet;
using FishNet.Managing.Scened;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenvotix
{
	[DefaultExecutionOrder(1000)]

	public class RemoveLobbyScene : MonoBehaviour
	{
		// Variaveis Constantes
		private const string lobbySceneName = "LobbyScene";
		private void Start()
		{

		}
	}
}
