// Stand-in for Bolt.Event (Photon Bolt): the base of the generated global events. Send hands the event to Bolt, which raises
// it on this peer's listeners (see GlobalTargets) at its next update; each generated event calls its listener's OnEvent.
namespace Bolt
{
    public abstract class Event
    {
        internal readonly GlobalTargets targets;

        protected Event(GlobalTargets targets)
        {
            this.targets = targets;
        }

        // The connection the event came in on; null when it was raised on this peer.
        public BoltConnection RaisedBy { get; internal set; }

        public void Send()
        {
            BoltRuntime.Send(this);
        }

        // Calls the listener's OnEvent for this event type, when the listener has one.
        protected virtual void Dispatch(GlobalEventListenerBase listener)
        {
        }

        internal void DispatchTo(GlobalEventListenerBase listener)
        {
            Dispatch(listener);
        }
    }
}
