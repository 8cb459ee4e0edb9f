// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite, Material and Shader: textures keep their pixels, materials their properties.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    // Pixels are stored row by row from the bottom-left, as Unity's GetPixels returns them; new textures are clear.
    public class Texture2D : Texture
    {
        Color[] pixels;

        // A blank placeholder (as Resources hands out) is 100 x 100 pixels.
        Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture2D size must be positive");
            this.width = width;
            this.height = height;
        }

        Color[] Pixels => pixels ??= new Color[width * height];

        /// <summary>
        /// Coordinates outside the texture are always clamped to its edge here, whatever wrapMode
        /// says; Unity clamps or repeats them by the wrap mode, so with Repeat (the default) x = -1
        /// reads the last column in Unity but the first column here.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return Pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(Pixels, (y + row) * width + x, result, row * blockWidth, blockWidth);
            return result;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors, 0);
        /// <summary>
        /// miplevel is ignored: this texture has only one level, so the rectangle is checked
        /// against the full-size pixels and written into them, while Unity writes into the chosen
        /// mip level.
        /// </summary>
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height) throw new ArgumentException("Texture rectangle is out of bounds");
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, Pixels, (y + row) * width + x, blockWidth);
        }

        // Copies a block of the active RenderTexture into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // With no active RenderTexture this stub logs an error and copies nothing, whereas
            // Unity reads from the screen in that case.
            var rt = RenderTexture.active;
            if (rt == null) { Debug.LogError("ReadPixels: no active RenderTexture"); return; }
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, rt.GetPixel((int)source.x + x, (int)source.y + y));
        }

        // Uploads to the GPU in Unity; there is no GPU here.
        public void Apply() { }
    }

    // A render target holding the colours a camera render leaves in it (its background, since nothing is drawn).
    public class RenderTexture : Texture
    {
        Color[] pixels;

        public static RenderTexture active { get; set; }

        RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal void Fill(Color c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }
        internal Color GetPixel(int x, int y) => x < 0 || y < 0 || x >= width || y >= height ? Color.clear : pixels[y * width + x];
    }

    public sealed class Sprite : Object
    {
        // A blank placeholder (as Resources hands out): a 100 x 100 pixel texture at 100 pixels per unit.
        Sprite() : this(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pixelsPerUnit = pixelsPerUnit;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
        public Rect textureRect => rect;
        // Pivot in pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; }
        public float pixelsPerUnit { get; }

        // Local bounds in world units, around the pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
    }

    // Properties are kept by name; "_Color" backs color and "_MainTex" backs mainTexture.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => textures.TryGetValue("_MainTex", out var t) ? t : null; set => textures["_MainTex"] = value; }

        // Unset colours read white, as a fresh standard material's tint does.
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) => colors[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }
}
