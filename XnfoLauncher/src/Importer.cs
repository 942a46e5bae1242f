/*
 * Reads typed values from a resource stream, all through one BinaryReader that BinaryReader makes
 * little-endian. Open must succeed before any read, size, pos or eof call, because those use br
 * and fs directly; Close releases both. Larger values are built from float reads in a fixed order:
 * a point is two floats, a vector three and a matrix twelve. Strings are read one char at a time
 * up to a zero char.
 */
using System.IO;
using Microsoft.DirectX;

namespace XnfoLauncher
{
    public class Importer
    {
         protected BinaryReader br;
         protected Stream fs;
         public Importer()
         {}
         public void Close()
         {
             if (br != null)
                 br.Close();
             if (fs != null)
                 fs.Close();
         }
         /// <summary>
         /// Returns false only when XnfoRes.GetFileStream gives no stream; otherwise fs and br are
         /// replaced by the new pair.
         /// </summary>
         public bool Open(string file_name)
         {
            fs = XnfoRes.GetFileStream(file_name);
            if (fs == null)
                return false;
            br = new BinaryReader(fs);
            if (br == null)
                return false;
            return true;
         }
         /// <summary>
         /// ReadChar decodes with the reader's default UTF-8 encoding, so one char can consume more
         /// than one byte.
         /// </summary>
         public char read_char()
         {
             return br.ReadChar();
         }
         public byte read_uchar()
         {
             return br.ReadByte();
         }
         public int read_int()
         {
             return br.ReadInt32();
         }
         public uint read_uint()
         {
             return br.ReadUInt32();
         }
         public ulong read_ulong()
         {
             return br.ReadUInt64();
         }
         public float read_float()
         {
             return br.ReadSingle();
         }
         public Vector2 read_point()
         {
             return new Vector2(read_float(),read_float());
         }
         public Vector3 read_vector()
         {
             return new Vector3(read_float(),read_float(),read_float());
         }
         /// <summary>
         /// Twelve floats fill the first three columns row by row, and the fourth column is forced
         /// to 0,0,0,1. The file therefore stores a 4x3 affine matrix whose last row (M41-M43) is
         /// the translation.
         /// </summary>
         public Matrix read_matrix()
         {
             Matrix m = new Matrix();
             m.M11 = read_float();
             m.M12 = read_float();
             m.M13 = read_float();
             m.M14 = 0;
             m.M21 = read_float();
             m.M22 = read_float();
             m.M23 = read_float();
             m.M24 = 0;
             m.M31 = read_float();
             m.M32 = read_float();
             m.M33 = read_float();
             m.M34 = 0;
             m.M41 = read_float();
             m.M42 = read_float();
             m.M43 = read_float();
             m.M44 = 1;
             return m;
         }
         /// <summary>
         /// A leading zero char gives an empty string. With no terminator the reader runs to the
         /// end of the stream and BinaryReader throws there.
         /// </summary>
         public string read_string()
         {
             string str = "";
             char c;
             while ((c = read_char())!=0)
                 str += c;
             return str;
         }
        public long size()
        { 
            return fs.Length;
        }
        public long pos()
        {
            return fs.Position;
        }
        /// <summary>
        /// True once the position has reached or passed the length.
        /// </summary>
        public bool eof()
        {
            return fs.Length <= fs.Position;
        }
    }
}
