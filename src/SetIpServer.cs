/*
 * Hands an address string to a Bayou transport found among the loaded objects, as the address the
 * client will connect to.
 */
using FishNet.Transporting.Bayou;
using UnityEngine;

public class SetIpServer : MonoBehaviour
{
    

    public void SetIpServerChange(string ip)
    {
        FindAnyObjectByType<Bayou>().SetClientAddress(ip);
    }
}
