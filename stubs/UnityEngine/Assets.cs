// Stand-in for Unity's assets and scene components that the scripts touch: sprites, textures with a
// real pixel buffer and PNG encoding, text assets, materials, audio, animator, camera (a plain
// renderer that fills each active Image's rectangle in its colour) and canvas. Not Unity's code.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            return instance;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Bounds bounds { get; private set; }

        /// <summary>
        /// The pivot is ignored here: bounds are always centred on zero, which matches Unity only
        /// for a centre pivot of (0.5, 0.5), since Unity shifts the bounds' centre by the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            return new Sprite { texture = texture, rect = rect, bounds = new Bounds(Vector3.zero, size) };
        }
    }

    public enum TextureFormat
    {
        ARGB32,
        RGBA32
    }

    public class Texture2D : Object
    {
        private Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        /// <summary>
        /// The block's rows from the bottom up, as Unity orders pixels.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(_pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }

            return block;
        }

        /// <summary>
        /// Coordinates index the buffer directly, so an out-of-range x reads the next row and an
        /// out-of-range y throws, whereas Unity clamps or repeats them by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[y * width + x];

        public void SetPixels(Color[] colors) => _pixels = (Color[])colors.Clone();

        /// <summary>
        /// Empty here: Unity uploads changed pixels to the GPU on Apply, but this texture has no
        /// GPU copy, so SetPixels and ReadPixels take effect at once.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Copies pixels from RenderTexture.active.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    _pixels[(destY + y) * width + destX + x] = from.pixels[((int)source.y + y) * from.width + (int)source.x + x];
                }
            }
        }

        /// <summary>
        /// A real 8-bit RGBA PNG, rows written from the top.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = _pixels[y * width + x];
                    raw.Write(new[] { ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a) });
                }
            }

            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            for (int i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
            }
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            png.Write(length);
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }

            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, ~crc);
            png.Write(crcBytes);
        }
    }

    public class RenderTexture : Object
    {
        internal readonly Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public static RenderTexture active { get; set; }
        public int width { get; }
        public int height { get; }
    }

    /// <summary>
    /// Colours by name.
    /// </summary>
    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, Color> _colors = new System.Collections.Generic.Dictionary<string, Color>();

        public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out var c) ? c : Color.clear;
        public void SetColor(string propertyName, Color color) => _colors[propertyName] = color;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs the clip's name; nothing is played, unlike Unity's AudioSource.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip?.name);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Only logs; no state machine gets the trigger, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => Debug.Log($"Animator {gameObject.name}: trigger {name}");
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    /// <summary>
    /// A root canvas; its scale factor scales its transform.
    /// </summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;

        public float scaleFactor
        {
            get => transform.localScale.x;
            set => transform.localScale = new Vector3(value, value, value);
        }
    }

    /// <summary>
    /// World x and y are screen pixels. Render fills each active Image's rectangle in its colour on
    /// a clear target texture (no sprites, no depth), in hierarchy order.
    /// </summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>
        /// Both return the point unchanged, since world x and y are screen pixels here; Unity
        /// projects through the camera, and ScreenToWorldPoint there reads z as distance from the
        /// camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public void Render()
        {
            var target = targetTexture;
            if (target == null)
            {
                return;
            }

            Array.Clear(target.pixels, 0, target.pixels.Length);
            foreach (var root in Engine.AllObjects().Where(o => o.transform.parent == null && o.inScene))
            {
                Draw(root, target);
            }
        }

        private static void Draw(GameObject go, RenderTexture target)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }

            foreach (var image in go.GetComponents<Image>().Where(i => i.enabled && i.color.a > 0))
            {
                var rect = (RectTransform)go.transform;
                var scale = rect.lossyScale;
                var position = rect.position;
                int xMin = (int)(position.x - rect.pivot.x * rect.sizeDelta.x * scale.x);
                int yMin = (int)(position.y - rect.pivot.y * rect.sizeDelta.y * scale.y);
                int xMax = (int)(xMin + rect.sizeDelta.x * scale.x);
                int yMax = (int)(yMin + rect.sizeDelta.y * scale.y);
                for (int y = Math.Max(yMin, 0); y < Math.Min(yMax, target.height); y++)
                {
                    for (int x = Math.Max(xMin, 0); x < Math.Min(xMax, target.width); x++)
                    {
                        target.pixels[y * target.width + x] = image.color;
                    }
                }
            }

            foreach (Transform child in go.transform)
            {
                Draw(child.gameObject, target);
            }
        }
    }
}
