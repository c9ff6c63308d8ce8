// Stand-in for the Unity engine: colliders as world boxes, ray casts against them, and a top-down camera.
using System.Collections.Generic;

namespace UnityEngine
{
    // A Component with its own enabled flag, as in Unity; a plain Collider is a point at its position.
    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        // World box from the position and lossy scale (rotation ignored).
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.Scale(size, s));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            RaycastHit[] hits = RaycastAll(ray);
            hitInfo = default(RaycastHit);
            foreach (RaycastHit h in hits) if (!hitInfo.collider || h.distance < hitInfo.distance) hitInfo = h;
            return hits.Length > 0;
        }

        // Every enabled collider of an active object whose world bounds the ray meets.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject root in Engine.Roots().ToArray())
                foreach (Collider c in root.GetComponentsInChildren<Collider>())
                {
                    float d;
                    if (c.enabled && c.bounds.IntersectRay(ray, out d)) hits.Add(new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d });
                }
            return hits.ToArray();
        }
    }

    // Looks straight down -Y from its position: world (x, z) maps to the screen point
    // ((x - cam.x) * ppu + width / 2, (z - cam.z) * ppu + height / 2, cam.y - y), ppu = Screen.height / (2 * orthographicSize).
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject root in Engine.Roots())
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                    {
                        if (!c.enabled) continue;
                        if (c.CompareTag("MainCamera")) return c;
                        if (!first) first = c;
                    }
                return first;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3((position.x - c.x) * ppu + Screen.width / 2f, (position.z - c.z) * ppu + Screen.height / 2f, c.y - position.y);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / ppu, c.y - position.z, c.z + (position.y - Screen.height / 2f) / ppu);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.down);
        }
    }
}
