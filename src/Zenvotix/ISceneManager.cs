/*
 * Declares scene creation: CreateGamePlayScene, and CreateBarSceneConn taking a list of network
 * connections.
 */
using System.Collections.Generic;
using FishNet.Connection;
using FishNet.Transporting;
namespace Zenvotix
{
    public interface ISceneManager
    {
       void CreateGamePlayScene();
       void CreateBarSceneConn(List<NetworkConnection> networkConnections);
    }
}
