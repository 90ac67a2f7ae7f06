// Stand-in for the Unity engine (UnityEngine): physics, camera, renderers, meshes, effects and sound.
// There is no screen, renderer or sound device: what would be seen or heard is written to standard output.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    // An axis-aligned box from center and size, scaled by lossyScale.
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        /// <summary>
        /// Rotation is ignored, unlike Unity, where a box collider turns with its transform.
        /// </summary>
        internal Vector3 Center { get { return transform.position + Vector3.Scale(center, transform.lossyScale); } }

        internal Vector3 Extents
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            }
        }
    }

    public class Collision
    {
        public readonly GameObject gameObject;
        public Collision(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // A ray that starts inside a box does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            foreach (var box in Engine.Colliders().Where(c => (1 << c.gameObject.layer & layerMask) != 0))
            {
                float near = float.MinValue, far = float.MaxValue;
                Vector3 center = box.Center, extents = box.Extents, low = center - extents, high = center + extents;
                var hit = true;
                for (var axis = 0; axis < 3 && hit; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis), a = Axis(low, axis), b = Axis(high, axis);
                    if (Math.Abs(d) < 1e-6f)
                    {
                        hit = o >= a && o <= b;
                        continue;
                    }
                    float t1 = (a - o) / d, t2 = (b - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (hit && near <= far && near >= 0 && near <= maxDistance) return true;
            }
            return false;
        }

        internal static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5, aspect = 1;

        // The active camera tagged MainCamera.
        public static Camera main
        {
            get { return Engine.ActiveComponents().OfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        // Orthographic: x and y from 0 to 1 across the view, z the distance in front.
        public Vector3 WorldToViewportPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            return new Vector3(local.x / (2 * orthographicSize * aspect) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
        }
    }

    public class Material : Object { }
    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Mesh : Object
    {
        /// <summary>
        /// Plain array fields, so the caller's array is shared, unlike Unity, where these getters
        /// return copies and a change counts only once assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
        // True while the object's position projects inside the main camera's view.
        public bool isVisible { get; internal set; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public void Play() { Debug.Log("Effect: " + name); }
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Debug.Log("Sound: " + clip.name); }
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color;
    }

    // The host's scene wires onClick, as a Unity scene does.
    public class Button : Behaviour
    {
        public bool interactable = true;
        /// <summary>
        /// A plain list of actions here, unlike Unity's ButtonClickedEvent, which is added to with
        /// AddListener and fired with Invoke.
        /// </summary>
        public readonly System.Collections.Generic.List<Action> onClick = new System.Collections.Generic.List<Action>();
    }
}
