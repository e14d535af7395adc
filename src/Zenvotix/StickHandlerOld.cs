/*
 * Networked cue controller that, on network start, finds the scene's GameManager and aims
 * CameraOrbit at its cue ball. Only the owning client keeps its camera active and drives orbit
 * updates. Force and launch requests reach the server through ServerRpcs. The server checks turn
 * and shot permission before moving the ball, and sends any refusal text back to the owner through
 * a TargetRpc.
 */
using FishNet.Connection;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;
using UnityEngine.UI;

namespace Zenvotix
{
    public class StickHandlerOld : NetworkBehaviour
    {
        [SerializeField] private CueBall cueBall;
        /// <summary>
        /// Used when the owner never sends a value; it changes only on the server through
        /// CmdSetForceStick.
        /// </summary>
        float forceStick = 5;
        new Rigidbody rigidbody;
        CameraOrbit CameraOrbit;
        public Camera MainCamera;


        public override void Awake()
        {
            base.Awake();
            // Cached for FixedUpdate, while SetTarget fetches the component again itself.
            CameraOrbit = GetComponent<CameraOrbit>();
        }

        public override void OnStartNetwork()
        {
            base.OnStartNetwork();
            // Runs on both server and clients, so each side binds cueBall before CmdLaunch can use
            // it.
            SetTarget(GameManager.FindInScene(gameObject.scene).CueBall);
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
        }

       
    
        private void FixedUpdate()
        {
            if (IsOwner)
            {
                CameraOrbit.UpdateOrbit();
            }
        }
    
        public override void OnStartClient ()
        {
            base.OnStartClient();
            if (IsOwner)
            {
                // Tagging the owner's camera makes it the one Camera.main returns. Non-owners
                // untag and deactivate theirs, so each client sees only through its own stick.
                MainCamera.tag = "MainCamera";
                FindAnyObjectByType<UIController>().SetIsOwnerPlayer(this);
                return;
            }
            MainCamera.tag = "Untagged";
            MainCamera.gameObject.SetActive( false );
        }

        [ServerRpc]
        public  void CmdSetForceStick(float forceStick)
        {
            print(forceStick);
            this.forceStick = forceStick;
        }

        public void SetForceStick(float forceStick)
        {
            CmdSetForceStick(forceStick);
        }

        [ServerRpc]
        public  void CmdLaunch()
        {
            GameManager gm  = GameManager.FindInScene(gameObject.scene);
            // Checks run on the server in order: turn first, then whether a shot is still allowed.
            // Either failure stops the launch, and only the owner is told.
            if (!gm.IsMyTurn(Owner))
            {
                TargetMessage(Owner,"Turno do oponente");
                return;
            }
            if (!gm.canPlayerShoot)
            {
                TargetMessage(Owner,"Voce ja fez a Tacada");
                return;
            }
            // Direction is this object's forward axis as seen on the server, with the last force
            // the server received.
            cueBall.Movement(transform.forward,forceStick);

        }
        [TargetRpc]
        public  void TargetMessage(NetworkConnection conn,string message)
        {
            print(message);
        }

        public void Launch()
        {
            CmdLaunch();
        }

        internal void SetTarget(CueBall _cueBall)
        {
            cueBall= _cueBall;
            // Also centers the orbit camera on the new ball.
            GetComponent<CameraOrbit>().target =_cueBall.transform;
        }
    }
}
