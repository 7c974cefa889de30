// Stand-in for Unity (rendering and physics): it renders nothing; cameras, lights, renderers and materials hold the values
// set on them, and Physics.Raycast tests rays against BoxCollider boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rendering classes draw nothing and only store their settings, and Physics.Raycast runs a
    /// slab test against each active BoxCollider, keeping the nearest entry distance.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>A ray from the camera through a screen point (pixels, origin bottom-left), perspective.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(fieldOfView * MathF.PI / 360f);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((pos.x / Screen.width * 2f - 1f) * tan * aspect, (pos.y / Screen.height * 2f - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Animator : Behaviour { }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material material { get => m_Material; set => m_Material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name) => this.name = name;

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }

        public Color color { get; set; } = Color.white;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float v) ? v : 0f;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// No pixels are kept: the size is ignored and SetPixel and Apply do nothing, whereas Unity
        /// stores and uploads them.
        /// </summary>
        public Texture2D(int width, int height) { }

        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center, m_Size = new Vector3(1, 1, 1);

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        /// <summary>The nearest axis-aligned BoxCollider box on an active GameObject that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (BoxCollider box in Host.SceneComponents().OfType<BoxCollider>().Where(b => b.gameObject.activeInHierarchy))
            {
                // Box rotation and scale are ignored, though Unity's BoxCollider follows both.
                Vector3 c = box.transform.position + box.center, half = box.size * 0.5f;
                // tMin starts at 0, so a ray whose origin is inside a box hits it at distance 0,
                // whereas Unity's Raycast does not report colliders the ray starts inside.
                float tMin = 0f, tMax = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
                    float lo = Axis(c, axis) - Axis(half, axis), hi = Axis(c, axis) + Axis(half, axis);
                    if (MathF.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tMin = MathF.Max(tMin, MathF.Min(t1, t2));
                    tMax = MathF.Min(tMax, MathF.Max(t1, t2));
                    miss = tMin > tMax;
                }
                if (!miss && tMin < best)
                {
                    best = tMin;
                    hitInfo = new RaycastHit { collider = box };
                }
            }
            return hitInfo.collider != null;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }

    /// <summary>Editor gizmos: drawn nowhere; the host reads how many were drawn in the last frame.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static int drawn { get; internal set; }
        public static void DrawSphere(Vector3 center, float radius) => drawn++;
        public static void DrawLine(Vector3 from, Vector3 to) => drawn++;
    }
}
