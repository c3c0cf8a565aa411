// Stand-in for Bolt.EntityBehaviour and Bolt.EntityBehaviour<TState> (Photon Bolt): a script on a networked object. Bolt calls
// Attached once the entity is attached (state ready), Detached when it goes away, and SimulateOwner every Bolt frame
// (each fixed step) on the peer that owns it.
using UnityEngine;

namespace Bolt
{
    public abstract class EntityBehaviour : MonoBehaviour
    {
        internal BoltEntity boundEntity;

        // The entity this script belongs to: the nearest BoltEntity on this object or above it.
        public BoltEntity entity
        {
            get
            {
                if (!boundEntity) boundEntity = GetComponentInParent<BoltEntity>();
                return boundEntity;
            }
        }

        public virtual void Attached() { }
        public virtual void Detached() { }
        public virtual void SimulateOwner() { }
    }

    public abstract class EntityBehaviour<TState> : EntityBehaviour where TState : IState
    {
        // The entity's state, once it is attached.
        public TState state
        {
            get
            {
                BoltEntity e = entity;
                return e != null && e.state is TState s ? s : default(TState);
            }
        }
    }
}
