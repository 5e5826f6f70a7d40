// Plain stand-in for Unity's value types, textures, fonts and text measurement.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float pX, float pY) { x = pX; y = pY; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        public float this[int pIndex]
        {
            // Any index other than 0 reads or writes y. Unity's Vector2 throws for an index
            // outside 0 and 1.
            get { return pIndex == 0 ? x : y; }
            set { if (pIndex == 0) x = value; else y = value; }
        }

        public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        /// <summary>
        /// This compares exactly, while Unity's == treats vectors that differ by a tiny amount as
        /// equal. The same holds for Vector3 below.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override bool Equals(object o) { return o is Vector2 v && v == this; }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return $"({x:0.##}, {y:0.##})"; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && v == this; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return $"({x:0.##}, {y:0.##}, {z:0.##})"; }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float pX, float pY, float pWidth, float pHeight) { x = pX; y = pY; width = pWidth; height = pHeight; }

        public Vector2 size { get { return new Vector2(width, height); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float pR, float pG, float pB, float pA = 1) { r = pR; g = pG; b = pB; a = pA; }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() { return $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})"; }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Clamp01(float f) { return Math.Clamp(f, 0, 1); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public enum TextureFormat { RGBA32, DXT1, DXT5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] mPixels;

        public Texture2D(int pWidth, int pHeight)
        {
            width = pWidth;
            height = pHeight;
            mPixels = new Color[pWidth * pHeight];
        }

        // Reads the size of a PNG from its IHDR chunk; the pixels are not decoded.
        public bool LoadImage(byte[] pData)
        {
            // Only the PNG signature is checked, so JPEG data gives false, though Unity's
            // LoadImage also accepts JPEG.
            if (pData.Length < 24 || pData[1] != 'P' || pData[2] != 'N' || pData[3] != 'G')
                return false;
            width = (pData[16] << 24) | (pData[17] << 16) | (pData[18] << 8) | pData[19];
            height = (pData[20] << 24) | (pData[21] << 16) | (pData[22] << 8) | pData[23];
            mPixels = new Color[width * height];
            return true;
        }

        public void SetPixel(int pX, int pY, Color pColor) { mPixels[pY * width + pX] = pColor; }
        public Color GetPixel(int pX, int pY) { return mPixels[pY * width + pX]; }
        /// <summary>
        /// This does nothing, while Unity's Apply uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D pTexture, Rect pRect, Vector2 pPivot)
        {
            // The rectangle and pivot are ignored, so the sprite covers the whole texture. Unity
            // cuts the sprite from the given rectangle.
            return new Sprite { texture = pTexture, name = pTexture.name };
        }
    }

    public class Font : Object
    {
        public Font(string pName) { name = pName; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        // A plain estimate: characters of half the font size, wrapped to the width, lines of 1.2 times the size.
        public float GetPreferredHeight(string pText, TextGenerationSettings pSettings)
        {
            float lCharWidth = pSettings.fontSize * 0.5f;
            int lPerLine = Math.Max(1, (int)(pSettings.generationExtents.x / lCharWidth));
            int lLines = pText.Split('\n').Sum(l => Math.Max(1, (l.Length + lPerLine - 1) / lPerLine));
            return lLines * pSettings.fontSize * 1.2f;
        }
    }
}
