// Stand-in for the Unity engine (not Unity itself): cameras, meshes, box colliders and the line and
// ray casts the project's scripts use. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;

        /// <summary>Pixels from the bottom-left of the Screen; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var halfHeight = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            var halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((v.x / halfWidth + 1) * Screen.width / 2, (v.y / halfHeight + 1) * Screen.height / 2, v.z);
        }
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        internal static readonly List<BoxCollider> colliders = new List<BoxCollider>();

        /// <summary>World distance within which a point counts as on a box's face.</summary>
        private const float Tolerance = 1e-3f;

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) => Cast(start, end, out hit);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) =>
            Cast(ray.origin, ray.origin + ray.direction * maxDistance, out hit);

        /// <summary>
        /// The nearest box of an active object that the segment enters; a box holding the start
        /// point (on its face too) is not hit.
        /// </summary>
        private static bool Cast(Vector3 start, Vector3 end, out RaycastHit hit)
        {
            hit = default;
            var nearest = float.MaxValue;
            foreach (var box in colliders)
            {
                if (!box || !box.gameObject.activeInHierarchy) continue;
                if (Enters(box, start, end, out var t) && t < nearest)
                {
                    nearest = t;
                    hit.transform = box.transform;
                }
            }

            return hit.transform != null;
        }

        private static bool Enters(BoxCollider box, Vector3 start, Vector3 end, out float entry)
        {
            // Worked in the box's own space, where the segment keeps its parameter t.
            var a = box.transform.InverseTransformPoint(start) - box.center;
            var b = box.transform.InverseTransformPoint(end) - box.center;
            var scale = box.transform.lossyScale;
            float[] from = { a.x, a.y, a.z }, to = { b.x, b.y, b.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
            float[] tolerance = { Tolerance / Math.Abs(scale.x), Tolerance / Math.Abs(scale.y), Tolerance / Math.Abs(scale.z) };
            entry = 0;
            var exit = 1f;
            var holdsStart = true;
            for (var i = 0; i < 3; i++)
            {
                holdsStart &= Math.Abs(from[i]) <= half[i] + tolerance[i];
                var inner = half[i] - tolerance[i];
                var d = to[i] - from[i];
                if (d == 0)
                {
                    if (Math.Abs(from[i]) >= inner) return false;
                    continue;
                }

                var t1 = (-inner - from[i]) / d;
                var t2 = (inner - from[i]) / d;
                entry = Math.Max(entry, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }

            return !holdsStart && entry < exit;
        }
    }
}
