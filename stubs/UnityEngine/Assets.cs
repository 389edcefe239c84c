// Stand-in for the Unity engine: textures, sprites and gradients.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored here, and pixels are always held as one Color32
        /// per texel with no mip levels, whereas Unity allocates storage in the requested format
        /// and builds a mip chain when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        public bool isReadable { get; private set; } = true;

        public void SetPixels32(Color32[] colors)
        {
            EnsureReadable();
            if (colors == null || colors.Length != _pixels.Length)
            {
                throw new UnityException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available in the source array.");
            }
            Array.Copy(colors, _pixels, colors.Length);
        }

        // Dropping the CPU copy makes later pixel access fail, as on a real texture.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            // updateMipmaps is ignored and nothing is uploaded in this stub, while Unity's Apply
            // also sends the pixel changes to the GPU.
            EnsureReadable();
            if (makeNoLongerReadable)
            {
                isReadable = false;
                _pixels = null;
            }
        }

        private void EnsureReadable()
        {
            if (!isReadable)
            {
                throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts.");
            }
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight);

        /// <summary>
        /// extrude and meshType are ignored here, while Unity uses them to build the sprite's mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            if (texture == null)
            {
                Debug.LogError("Sprite.Create: texture is null");
                return null;
            }
            return new Sprite
            {
                name = texture.name,
                texture = texture,
                rect = rect,
                pivot = Vector2.Scale(pivot, rect.size),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public enum GradientMode
    {
        Blend,
        Fixed
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        [SerializeField] private GradientMode _mode;

        public GradientMode mode
        {
            get => _mode;
            set => _mode = value;
        }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => SetKeys(value, _alphaKeys);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => SetKeys(_colorKeys, value);
        }

        /// <summary>
        /// Key arrays of any length are kept here, while Unity's Gradient allows at most eight
        /// colour keys and eight alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = (GradientColorKey[])colorKeys.Clone();
            _alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(_colorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float time)
        {
            Color color = EvaluateColor(Mathf.Clamp01(time));
            color.a = EvaluateAlpha(Mathf.Clamp01(time));
            return color;
        }

        private Color EvaluateColor(float t)
        {
            if (_colorKeys.Length == 0)
            {
                return Color.white;
            }
            if (t <= _colorKeys[0].time)
            {
                return _colorKeys[0].color;
            }
            for (int i = 1; i < _colorKeys.Length; i++)
            {
                if (t <= _colorKeys[i].time)
                {
                    GradientColorKey a = _colorKeys[i - 1];
                    GradientColorKey b = _colorKeys[i];
                    if (_mode == GradientMode.Fixed)
                    {
                        return b.color;
                    }
                    return Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, t));
                }
            }
            return _colorKeys[_colorKeys.Length - 1].color;
        }

        private float EvaluateAlpha(float t)
        {
            if (_alphaKeys.Length == 0)
            {
                return 1f;
            }
            if (t <= _alphaKeys[0].time)
            {
                return _alphaKeys[0].alpha;
            }
            for (int i = 1; i < _alphaKeys.Length; i++)
            {
                if (t <= _alphaKeys[i].time)
                {
                    GradientAlphaKey a = _alphaKeys[i - 1];
                    GradientAlphaKey b = _alphaKeys[i];
                    if (_mode == GradientMode.Fixed)
                    {
                        return b.alpha;
                    }
                    return Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, t));
                }
            }
            return _alphaKeys[_alphaKeys.Length - 1].alpha;
        }
    }
}
