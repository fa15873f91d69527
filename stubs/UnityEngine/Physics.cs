// Stand-in for Unity's engine (UnityEngine): physics without a simulation: colliders are world boxes; trigger messages, ray casts, CharacterController grounding.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        // Capsule casts hit nothing.
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance);
        }

        // The nearest enabled collider the ray meets within maxDistance, triggers included; one the ray starts inside is not met.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            foreach (Collider c in Live())
            {
                Vector3 min, max;
                Box(c, out min, out max);
                float near = 0f, far = maxDistance;
                bool inside = true;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) inside = false;
                    if (Mathf.Abs(dir[i]) < 1e-8f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) far = -1f;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (inside || near > far || (hitInfo.collider != null && near >= hitInfo.distance)) continue;
                hitInfo.collider = c;
                hitInfo.distance = near;
                hitInfo.point = origin + dir * near;
            }
            return hitInfo.collider != null;
        }

        static List<Collider> Live()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
        }

        // A BoxCollider's box placed and scaled by its transform; a CharacterController's upright box of its height and radius.
        internal static void Box(Collider c, out Vector3 min, out Vector3 max)
        {
            CharacterController cc = c as CharacterController;
            if (cc != null)
            {
                // Unity's CharacterController is a capsule; this stub uses a box of the same
                // height and radius, so its corners reach where Unity's rounded ends would not.
                Vector3 mid = c.transform.TransformPoint(cc.center), half = new Vector3(cc.radius, cc.height / 2f, cc.radius);
                min = mid - half;
                max = mid + half;
                return;
            }
            BoxCollider box = (BoxCollider)c;
            min = Vector3.one * float.MaxValue;
            max = Vector3.one * float.MinValue;
            // Unity's BoxCollider is an oriented box; this stub takes the axis-aligned box around
            // the eight turned corners, so a rotated box here covers more space than in Unity.
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = c.transform.TransformPoint(box.center + Vector3.Scale(corner, box.size));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }

        static bool Overlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
        }

        // The top of the highest non-trigger box below the controller that its move from oldBottom to newBottom reaches, or null.
        internal static float? Ground(CharacterController cc, float oldBottom, float newBottom)
        {
            Vector3 min, max;
            Box(cc, out min, out max);
            float? top = null;
            foreach (Collider c in Live())
            {
                if (c.isTrigger || !(c is BoxCollider) || c.transform.root == cc.transform.root) continue;
                Vector3 bMin, bMax;
                Box(c, out bMin, out bMax);
                if (bMax.y <= oldBottom + 1e-3f && bMax.y >= newBottom && Overlap(min, max, new Vector3(bMin.x, min.y, bMin.z), new Vector3(bMax.x, max.y, bMax.z)) && (top == null || bMax.y > top))
                    top = bMax.y;
            }
            return top;
        }

        internal static void Reset() { touching.Clear(); } // stand-in only

        // One physics step: OnTriggerEnter, OnTriggerStay and OnTriggerExit between controllers and triggers of other roots.
        internal static void Step()
        {
            List<Collider> live = Live();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            // Unity also sends trigger messages for colliders on rigidbodies; here only
            // CharacterControllers are tested against triggers.
            foreach (CharacterController cc in live.OfType<CharacterController>())
            {
                Vector3 minA, maxA, minB, maxB;
                Box(cc, out minA, out maxA);
                foreach (Collider trigger in live.Where(t => t.isTrigger && t.transform.root != cc.transform.root))
                {
                    Box(trigger, out minB, out maxB);
                    if (Overlap(minA, maxA, minB, maxB)) now.Add(new KeyValuePair<Collider, Collider>(cc, trigger));
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Message(pair, "OnTriggerExit");
            foreach (var pair in now)
            {
                if (!touching.Contains(pair)) Message(pair, "OnTriggerEnter");
                Message(pair, "OnTriggerStay");
            }
            touching = now;
        }

        static void Message(KeyValuePair<Collider, Collider> pair, string name)
        {
            if (pair.Key) pair.Key.SendMessage(name, pair.Value, SendMessageOptions.DontRequireReceiver);
            if (pair.Value) pair.Value.SendMessage(name, pair.Key, SendMessageOptions.DontRequireReceiver);
        }
    }
}
