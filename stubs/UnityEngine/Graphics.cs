// Stand-in for Unity's rendering, audio, input and physics types. Nothing is drawn or played: each
// keeps the state the game sets so it can be read back; raycasts are plain orthographic picking.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        /// <summary>A new texture is opaque white.</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Check(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Check(x, y, blockWidth, blockHeight);
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }
        public Color32[] GetPixels32() { return pixels.Select(c => (Color32)c).ToArray(); }
        /// <summary>
        /// This body is empty. Unity's Apply uploads the CPU-side pixel changes to the GPU, and
        /// this stub has no GPU copy to update.
        /// </summary>
        public void Apply() { }

        void Check(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || x + w > width || y + h > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Renderer : Behaviour
    {
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        /// <summary>Host API: how many times the sound was started, as a listener would hear.</summary>
        [NonSerialized] public int timesPlayed;

        /// <summary>Counts the start, and prints a line naming the source unless it is muted.</summary>
        public void Play()
        {
            timesPlayed++;
            if (!mute) Debug.Log("[Audio] plays " + name);
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector2 textureCoord;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Behaviour
    {
        /// <summary>The box's size, times the object's scale.</summary>
        public Vector3 size = Vector3.one;
    }

    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This value is only stored: ScreenPointToRay does not read it. In Unity it sets the
        /// half-height of an orthographic camera's view.
        /// </summary>
        public float orthographicSize = 5f;

        /// <summary>Screen and world coincide: the ray starts at the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos) { return new Ray(new Vector3(pos.x, pos.y, -1000f), Vector3.forward); }
    }

    public static class Physics
    {
        /// <summary>
        /// Unlike Unity, direction and maxDistance are ignored. A collider counts when the origin's
        /// x and y lie inside its scaled box, and the smallest z wins, with the later one taking
        /// ties. Unity fills textureCoord only for mesh colliders. Here it is the 0-to-1 spot on
        /// the box: for x 1 on a box centred at 0 with width 4, (1 + 2) / 4 = 0.75.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Collider best = null;
            foreach (var c in Host.AllComponents<Collider>(false))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var p = c.transform.position;
                var s = c.transform.lossyScale;
                float w = c.size.x * s.x, h = c.size.y * s.y;
                if (Math.Abs(ray.origin.x - p.x) > w / 2 || Math.Abs(ray.origin.y - p.y) > h / 2) continue;
                if (best == null || p.z <= best.transform.position.z) best = c;
            }
            if (best == null) return false;
            var bp = best.transform.position;
            var bs = best.transform.lossyScale;
            float bw = best.size.x * bs.x, bh = best.size.y * bs.y;
            hitInfo.collider = best;
            hitInfo.textureCoord = new Vector2((ray.origin.x - (bp.x - bw / 2)) / bw, (ray.origin.y - (bp.y - bh / 2)) / bh);
            return true;
        }
    }

    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public int fingerId;
    }

    public static class Input
    {
        static bool held, wasHeld;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }

        /// <summary>Host API: where the pointer is and whether it is pressed, from the next frame on.</summary>
        public static void SetPointer(Vector2 position, bool pressed)
        {
            mousePosition = position;
            held = pressed;
        }
        /// <summary>Host API: a key pressed for the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            wasHeld = held;
            keysDown.Clear();
        }
        internal static void Reset()
        {
            held = wasHeld = false;
            keysDown.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static int touchCount { get { return held || wasHeld ? 1 : 0; } }
        public static Touch GetTouch(int index) { return new Touch { fingerId = index }; }
    }
}
