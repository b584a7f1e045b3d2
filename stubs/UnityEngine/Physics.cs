// Engine stand-in: box colliders and ray casts against them, rigid bodies, and audio that plays for its clip's length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public Bounds bounds
        {
            get
            {
                BoxCollider box = this as BoxCollider;
                Vector3 half = box == null ? Vector3.zero : box.size * 0.5f;
                Vector3 center = box == null ? Vector3.zero : box.center;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    Vector3 p = transform.TransformPoint(center + corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds { center = (min + max) * 0.5f, size = max - min };
            }
        }

        /// <summary>Distance along the ray to this collider, or -1 when the ray misses it.</summary>
        internal virtual float Intersect(Ray ray) { return -1; }
    }

    public sealed class BoxCollider : Collider
    {
        internal Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override float Intersect(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            if (d.magnitude < 1e-8f) return -1;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > half[i]) return -1;
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return -1;
            }
            return near;
        }
    }

    public class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                float t = c.Intersect(ray);
                // A ray that starts inside a box hits it at distance 0 here, while Unity's Raycast
                // skips colliders that contain the ray's origin. Colliders other than BoxCollider
                // never report a hit, and no layer mask is applied.
                if (t < 0 || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit(c) { distance = t, point = ray.origin + ray.direction * t };
            }
            return hitInfo.collider != null;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool freezeRotation { get; set; }
    }

    public sealed class AudioClip : Object
    {
        internal float length;

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float endsAt = -1;

        internal AudioClip clip { get; set; }
        public bool loop { get; set; }

        public void Play()
        {
            if (clip == null) return;
            endsAt = loop ? float.MaxValue : Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) endsAt = Math.Max(endsAt, Time.time + oneShot.length);
        }

        public void Stop() { endsAt = -1; }

        public bool isPlaying { get { return enabled && gameObject.activeInHierarchy && Time.time < endsAt; } }
    }

    public sealed class AudioListener : Behaviour { }
}
