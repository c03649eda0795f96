// Stand-in for the Unity engine's Texture, Texture2D (CPU pixel data in its format's byte layout), RenderTexture, Sprite and TextAsset.
using System;
using Unity.Collections;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        R8 = 63
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public TextureWrapMode wrapMode { get; set; }

        // Counts uploads (Texture2D.Apply), so a run can tell the texture was updated.
        public uint updateCount { get; private set; }

        public void IncrementUpdateCount()
        {
            updateCount++;
        }
    }

    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat textureFormat;
        private readonly byte[] data;
        private readonly int bytesPerPixel;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain flag is ignored, and the five-argument constructor ignores mipCount and
        /// linear too. Only one level of pixels is stored, whereas Unity allocates a mip chain when
        /// asked and uses linear to choose the colour space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, -1, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
        {
            base.width = width;
            base.height = height;
            this.textureFormat = textureFormat;
            bytesPerPixel = textureFormat == TextureFormat.RGB24 ? 3 : textureFormat == TextureFormat.Alpha8 || textureFormat == TextureFormat.R8 ? 1 : 4;
            data = new byte[width * height * bytesPerPixel];
        }

        public override int width
        {
            get { return base.width; }
            set { throw new UnityException("Texture2D.width cannot be set; create a new texture."); }
        }

        public override int height
        {
            get { return base.height; }
            set { throw new UnityException("Texture2D.height cannot be set; create a new texture."); }
        }

        public TextureFormat format
        {
            get { return textureFormat; }
        }

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Math.Clamp(v, 0, size - 1);
            }
            return ((v % size) + size) % size;
        }

        public Color32 GetPixel32(int x, int y)
        {
            int i = (Wrap(y, height) * width + Wrap(x, width)) * bytesPerPixel;
            switch (textureFormat)
            {
                case TextureFormat.Alpha8: return new Color32(255, 255, 255, data[i]);
                case TextureFormat.R8: return new Color32(data[i], 0, 0, 255);
                case TextureFormat.RGB24: return new Color32(data[i], data[i + 1], data[i + 2], 255);
                case TextureFormat.ARGB32: return new Color32(data[i + 1], data[i + 2], data[i + 3], data[i]);
                default: return new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
            }
        }

        private void SetPixel32(int x, int y, Color32 c)
        {
            int i = (Wrap(y, height) * width + Wrap(x, width)) * bytesPerPixel;
            switch (textureFormat)
            {
                case TextureFormat.Alpha8: data[i] = c.a; break;
                case TextureFormat.R8: data[i] = c.r; break;
                case TextureFormat.RGB24: data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; break;
                case TextureFormat.ARGB32: data[i] = c.a; data[i + 1] = c.r; data[i + 2] = c.g; data[i + 3] = c.b; break;
                default: data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a; break;
            }
        }

        public Color GetPixel(int x, int y)
        {
            return GetPixel32(x, y);
        }

        public void SetPixel(int x, int y, Color color)
        {
            SetPixel32(x, y, color);
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < width * height; i++)
            {
                SetPixel32(i % width, i / width, colors[i]);
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < width * height; i++)
            {
                SetPixel32(i % width, i / width, colors[i]);
            }
        }

        // Bilinear sample at normalised coordinates, texel centres at (i + 0.5) / size.
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f;
            float y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float fx = x - x0;
            float fy = y - y0;
            Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(bottom, top, fy);
        }

        // Only byte views are supported: they share the texture's memory, so writes change its pixels.
        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            if (typeof(T) != typeof(byte))
            {
                throw new NotSupportedException("Texture2D.GetRawTextureData stand-in supports byte only.");
            }
            return (NativeArray<T>)(object)new NativeArray<byte>(data);
        }

        public void Apply()
        {
            Apply(true, false);
        }

        /// <summary>
        /// Both arguments are ignored in this stub and only the update count rises. Unity uploads
        /// the pixels to the GPU and rebuilds mipmaps when updateMipmaps is true. With
        /// makeNoLongerReadable true, Unity also frees the CPU copy so later pixel reads fail,
        /// while here the pixels stay readable.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
            IncrementUpdateCount();
        }
    }

    public class RenderTexture : Texture
    {
        [SerializeField] private int m_Depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            m_Depth = depth;
        }

        public int depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;

        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }
    }

    public class TextAsset : Object
    {
        [SerializeField] private string m_Text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text
        {
            get { return m_Text; }
        }

        public byte[] bytes
        {
            get { return System.Text.Encoding.UTF8.GetBytes(m_Text); }
        }
    }
}
