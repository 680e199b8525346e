// Unity engine stand-in: asset types (TextAsset, Sprite, Texture2D, AudioClip, Font, Mesh). Textures
// keep only their size: nothing is drawn, so pixels are blank; EncodeToPNG writes a real blank PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            this._bytes = bytes;
        }

        public byte[] bytes
        {
            get { return this._bytes; }
        }

        /// <summary>
        /// The bytes as UTF-8, without a byte order mark.
        /// </summary>
        public string text
        {
            get { return new UTF8Encoding(false).GetString(this._bytes).TrimStart('\uFEFF'); }
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public sealed class Font : Object
    {
        internal Font()
        {
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored, where Unity gives the texture mipmap levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this._format = format;
        }

        /// <summary>
        /// The screen is never drawn, so the pixels stay blank.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Takes the size from PNG or JPEG data; other data gives false and an 8x8 texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Only the size is read and the format stays as created, unlike Unity, which decodes
            // the pixels and loads PNG as ARGB32 and JPEG as RGB24; so EncodeToPNG keeps the
            // channel count the texture was made with.
            int width = 0;
            int height = 0;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                // JPEG: walk the segments to the frame header (SOF0..SOF3).
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF;)
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        height = BigEndian(data, i + 5, 2);
                        width = BigEndian(data, i + 7, 2);
                        break;
                    }
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            bool loaded = width > 0 && height > 0;
            this.width = loaded ? width : 8;
            this.height = loaded ? height : 8;
            return loaded;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        /// <summary>
        /// A PNG of the texture's size (blank pixels).
        /// </summary>
        public byte[] EncodeToPNG()
        {
            int channels = this._format == TextureFormat.RGB24 ? 3 : 4;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            MemoryStream header = new MemoryStream();
            WriteBigEndian(header, this.width);
            WriteBigEndian(header, this.height);
            header.Write(new byte[] { 8, (byte)(channels == 3 ? 2 : 6), 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                // Each row is a filter byte (0) followed by zeroed pixels.
                byte[] row = new byte[1 + this.width * channels];
                for (int y = 0; y < this.height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(Stream stream, int value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            WriteBigEndian(stream, data.Length);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { typeBytes, data })
            {
                foreach (byte value in part)
                {
                    crc ^= value;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                    }
                }
            }
            WriteBigEndian(stream, (int)~crc);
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

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : string.Empty };
        }
    }

    public sealed class Mesh : Object
    {
        private int[] _triangles = new int[0];

        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public int vertexCount
        {
            get { return this.vertices.Length; }
        }

        public int[] triangles
        {
            get { return (int[])this._triangles.Clone(); }
            set { this._triangles = (int[])value.Clone(); }
        }

        /// <summary>
        /// The one submesh: its triangle indices.
        /// </summary>
        public int[] GetIndices(int submesh)
        {
            // submesh is ignored and any index returns the whole triangle list, where Unity keeps
            // a separate index list for each submesh.
            return this.triangles;
        }
    }
}
