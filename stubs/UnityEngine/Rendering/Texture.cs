// Stand-in for the Unity engine: Texture, Texture2D (real pixels, no GPU), RenderTexture and Sprite.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps its pixels as a Color array in memory, row after row from the bottom, and
    /// GetPixel and SetPixel index that array after wrapping or clamping the coordinates. An RGBA32
    /// texture rounds each written channel to n/255, so 0.5 reads back as 128/255, about 0.502.
    /// Sprite keeps only its rect, pivot and scale and derives its bounds from them.
    /// </summary>
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public class Texture : Object
    {
        [SerializeField]
        internal int m_Width;

        [SerializeField]
        internal int m_Height;

        [SerializeField]
        private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

        [SerializeField]
        private FilterMode m_FilterMode = FilterMode.Bilinear;

        protected Texture()
        {
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        public TextureWrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public FilterMode filterMode
        {
            get { return m_FilterMode; }
            set { m_FilterMode = value; }
        }
    }

    public sealed class Texture2D : Texture
    {
        [SerializeField]
        private TextureFormat m_Format;

        [SerializeField]
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            }
            m_Width = width;
            m_Height = height;
            // mipChain is ignored and no mip levels are kept, whereas Unity builds a mip chain for
            // the texture when it is true.
            m_Format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        // Coordinates outside the texture are clamped or wrapped by the wrap mode, as Unity documents.
        public void SetPixel(int x, int y, Color color)
        {
            m_Pixels[Address(y, m_Height) * m_Width + Address(x, m_Width)] = Store(color);
        }

        public Color GetPixel(int x, int y)
        {
            return m_Pixels[Address(y, m_Height) * m_Width + Address(x, m_Width)];
        }

        // Row by row from the bottom-left corner.
        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    m_Pixels[(y + row) * m_Width + x + col] = Store(colors[row * blockWidth + col]);
                }
            }
        }

        // New dimensions; as in Unity the old pixels are not kept (here they are cleared).
        public bool Resize(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
            return true;
        }

        // Nothing to upload: the pixels are already where GetPixel reads them.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        private int Address(int coordinate, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                return ((coordinate % size) + size) % size;
            }
            return Math.Min(Math.Max(coordinate, 0), size - 1);
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + ", " + y + ", " + blockWidth + "x" + blockHeight + " in " + m_Width + "x" + m_Height + ")");
            }
        }

        // An 8-bit-per-channel texture keeps each channel as the nearest n/255.
        private Color Store(Color c)
        {
            if (m_Format != TextureFormat.RGBA32)
            {
                return c;
            }
            return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), Quantize(c.a));
        }

        private static float Quantize(float v)
        {
            return (float)Math.Round(Math.Min(Math.Max(v, 0f), 1f) * 255f) / 255f;
        }
    }

    public class RenderTexture : Texture
    {
        [SerializeField]
        private int m_Depth;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
        }

        public int depth
        {
            get { return m_Depth; }
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit;

        private Sprite()
        {
        }

        // pivot is given relative to the rect (0..1); Sprite.pivot reports it in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null)
            {
                return null;
            }
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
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

        // In the sprite's own units, around its pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
                Vector2 center = (new Vector2(m_Rect.width, m_Rect.height) * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }
}
