// Part of the engine stand-in (not a Unity API): nothing is simulated, so trigger and collision messages are
// sent only where the host or a test reports a contact through these calls. As in the engine, each side's
// scripts (and those of the body it is attached to) get the message, disabled scripts included.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PhysicsEvents
    {
        /// <summary>OnTriggerEnter on both sides; nothing when a collider is disabled or inactive, or neither is a trigger.</summary>
        public static void TriggerEnter(Collider a, Collider b) { Trigger("OnTriggerEnter", a, b); }

        public static void TriggerExit(Collider a, Collider b) { Trigger("OnTriggerExit", a, b); }

        /// <summary>OnCollisionEnter on both sides, each getting a Collision that names the other collider.</summary>
        public static void CollisionEnter(Collider a, Collider b) { Collide("OnCollisionEnter", a, b); }

        static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static void Trigger(string message, Collider a, Collider b)
        {
            if (!Live(a) || !Live(b) || !a.isTrigger && !b.isTrigger) return;
            Send(a, message, b);
            Send(b, message, a);
        }

        static void Collide(string message, Collider a, Collider b)
        {
            if (!Live(a) || !Live(b) || a.isTrigger || b.isTrigger) return;
            Send(a, message, new Collision(b));
            Send(b, message, new Collision(a));
        }

        static void Send(Collider receiver, string message, object argument)
        {
            var objects = new List<GameObject> { receiver.gameObject };
            var body = receiver.attachedRigidbody;
            if (body != null && !objects.Contains(body.gameObject)) objects.Add(body.gameObject);
            foreach (var go in objects)
                foreach (var script in go.GetComponents<MonoBehaviour>())
                    if (!script.destroyed) Messages.Send(script, message, argument);
        }
    }
}
