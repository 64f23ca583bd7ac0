// Stand-in for Unity's rendering side: an orthographic Camera whose screen conversions agree,
// textures (decoded with StbImageSharp), sprites, renderers and materials that keep values,
// and the few other engine components the game holds (particles, Animation, Rigidbody, GUIText).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));

        Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => pixelRect.height == 0 ? 1 : pixelRect.width / pixelRect.height;

        float UnitsPerPixel => 2 * orthographicSize / pixelRect.height;

        /// <summary>
        /// The orthographic flag is never read. This conversion, WorldToScreenPoint and
        /// ScreenPointToRay always work orthographically, unlike Unity, which projects with
        /// perspective when orthographic is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var r = pixelRect;
            var local = new Vector3((p.x - r.center.x) * UnitsPerPixel, (p.y - r.center.y) * UnitsPerPixel, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var r = pixelRect;
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / UnitsPerPixel + r.center.x, local.y / UnitsPerPixel + r.center.y, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        // Decodes PNG or JPEG bytes into this texture.
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width; height = image.Height;
                pixels = new Color[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int i = ((height - 1 - y) * width + x) * 4; // Unity's rows start at the bottom
                        pixels[y * width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }

        public bool Resize(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
            return true;
        }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }
        /// <summary>
        /// An empty body: the pixel array is kept as it is and nothing is uploaded, whereas Unity's
        /// Apply sends the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        static readonly List<string> ids = new List<string>();
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.Contains(name)) ids.Add(name);
                return ids.IndexOf(name);
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public Color color = Color.white;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial = new Material();
        public bool enabled = true;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        // The first read gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            // The copy takes only the shared material's color; floats set on the shared material
            // through SetFloat are not carried over, unlike Unity's copy, which keeps all
            // properties.
            get => instance ?? (instance = new Material { color = sharedMaterial.color });
            set => instance = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Animation : Behaviour
    {
        public string playing { get; private set; } // host side: the clip last played
        public bool Play() => Play("");
        public bool Play(string animation) { playing = animation; return true; }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    // A 3D body that only turns: torque builds angular velocity, capped, each fixed step.
    public class Rigidbody : Component, IEngineComponent
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public float mass = 1f;
        Vector3 torque;

        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            var world = transform.rotation * t;
            torque += mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange ? world : world / mass;
        }

        void Step(float dt)
        {
            if (!gameObject.activeInHierarchy) return;
            angularVelocity += torque * dt;
            torque = Vector3.zero;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * 180f / Mathf.PI, angularVelocity) * transform.rotation;
        }

        void IEngineComponent.OnActivate() { if (!Engine.fixedSteps.Contains(Step)) Engine.fixedSteps.Add(Step); }
        void IEngineComponent.OnRemove() => Engine.fixedSteps.Remove(Step);
    }
}
