// Stand-in for UnityEngine.Rigidbody (Unity engine): a body that Physics.Simulate moves by its velocity, gravity and the forces added since the last step.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        // Motion state is not copied by Instantiate, as in Unity (the settings below are).
        [NonSerialized] private Vector3 acceleration, velocityChange, movePosition;
        [NonSerialized] private Quaternion moveRotation;
        [NonSerialized] private bool moving, turning;
        // What the last step moved it by, per second (a kinematic body moved by MovePosition has this, not velocity).
        [NonSerialized] internal Vector3 stepVelocity, stepAngularVelocity;

        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        internal float inverseMass { get { return 1f / Mathf.Max(mass, 1e-7f); } }

        // Applied at the next physics step, as in Unity: velocity does not change before it.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: acceleration += force * inverseMass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: velocityChange += force * inverseMass; break;
                default: velocityChange += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

        // The body reaches it at the next physics step.
        public void MovePosition(Vector3 position)
        {
            movePosition = position;
            moving = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            moveRotation = rot;
            turning = true;
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            Vector3 v = isKinematic ? stepVelocity : velocity, w = isKinematic ? stepAngularVelocity : angularVelocity;
            return v + Vector3.Cross(w, worldPoint - transform.position);
        }

        internal bool Frozen(RigidbodyConstraints axis) { return (constraints & axis) != 0; }

        internal Vector3 FreezePosition(Vector3 v)
        {
            return new Vector3(Frozen(RigidbodyConstraints.FreezePositionX) ? 0f : v.x, Frozen(RigidbodyConstraints.FreezePositionY) ? 0f : v.y,
                Frozen(RigidbodyConstraints.FreezePositionZ) ? 0f : v.z);
        }

        private Vector3 FreezeRotation(Vector3 w)
        {
            return new Vector3(Frozen(RigidbodyConstraints.FreezeRotationX) ? 0f : w.x, Frozen(RigidbodyConstraints.FreezeRotationY) ? 0f : w.y,
                Frozen(RigidbodyConstraints.FreezeRotationZ) ? 0f : w.z);
        }

        // One physics step: a kinematic body only follows MovePosition/MoveRotation; a dynamic one integrates its velocity.
        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                stepVelocity = moving ? (movePosition - transform.position) / dt : Vector3.zero;
                stepAngularVelocity = turning ? AngularStep(transform.rotation, moveRotation) / dt : Vector3.zero;
                if (moving) transform.position = movePosition;
                if (turning) transform.rotation = moveRotation;
            }
            else
            {
                Vector3 v = velocity + acceleration * dt + velocityChange;
                if (useGravity) v += Physics.gravity * dt;
                velocity = FreezePosition(v);
                angularVelocity = FreezeRotation(angularVelocity);
                // MovePosition on a dynamic body sets where this step starts (a teleport); its velocity still moves it on.
                transform.position = (moving ? movePosition : transform.position) + velocity * dt;
                Vector3 w = angularVelocity;
                if (turning) transform.rotation = moveRotation;
                else if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
                stepVelocity = velocity;
                stepAngularVelocity = angularVelocity;
            }
            acceleration = velocityChange = Vector3.zero;
            moving = turning = false;
        }

        // The rotation from a to b as an axis scaled by its angle in radians.
        private static Vector3 AngularStep(Quaternion a, Quaternion b)
        {
            Quaternion d = b * Quaternion.Inverse(a);
            if (d.w < 0f) d = new Quaternion(-d.x, -d.y, -d.z, -d.w);
            Vector3 axis = new Vector3(d.x, d.y, d.z);
            float sin = axis.magnitude;
            if (sin < 1e-6f) return Vector3.zero;
            float angle = 2f * (float)System.Math.Atan2(sin, d.w);
            return axis / sin * angle;
        }
    }
}
