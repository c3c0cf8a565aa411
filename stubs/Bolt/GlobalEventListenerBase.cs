// Stand-in for Bolt's global listener base (Photon Bolt): a script that receives Bolt's callbacks while it is enabled. The
// generated Bolt.GlobalEventListener (in src) derives from it and adds one OnEvent per project event.
using System;
using UdpKit;
using UnityEngine;

namespace Bolt
{
    public abstract class GlobalEventListenerBase : MonoBehaviour
    {
        private void OnEnable()
        {
            BoltRuntime.AddListener(this);
        }

        private void OnDisable()
        {
            BoltRuntime.RemoveListener(this);
        }

        public virtual void BoltStartBegin() { }
        public virtual void BoltStartDone() { }
        public virtual void BoltStartFailed() { }
        public virtual void BoltShutdownBegin(AddCallback registerDoneCallback) { }
        public virtual void Connected(BoltConnection connection) { }
        public virtual void Disconnected(BoltConnection connection) { }
        public virtual void ConnectRequest(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void ConnectAttempt(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void ConnectRefused(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void PortMappingChanged(INatDevice device, IPortMapping portMapping) { }
        public virtual void ZeusNatProbeResult(NatFeatures features) { }
        public virtual void SceneLoadLocalBegin(string map) { }
        public virtual void SceneLoadLocalDone(string map) { }
        public virtual void SessionListUpdated(Map<Guid, UdpSession> sessionList) { }
    }
}
