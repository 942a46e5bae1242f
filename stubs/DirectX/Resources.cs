// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D): buffers, textures, surfaces, shaders
// and the font, as plain objects that keep what they are given. Only a texture read from a picture
// and the back buffer hold pixels. Not the real library.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
	public class Resource : IDisposable
	{
		public void Dispose() {}
	}

	public class Surface : Resource
	{
		internal Bitmap _bitmap;

		internal Surface( Bitmap bitmap ) { _bitmap = bitmap; }
	}

	public class Texture : Resource
	{
		internal Bitmap _bitmap;
		protected Surface _level = new Surface( null );

		internal Texture( Bitmap bitmap ) { _bitmap = bitmap; }

		// A render target: drawing into it is accepted and not kept.
		public Texture( Device device, int width, int height, int levels, Usage usage, Format format, Pool pool ) {}

		public Surface GetSurfaceLevel( int level ) { return _level; }
	}

	public class TextureLoader
	{
		public static Texture FromFile( Device device, string file )
		{
			using ( FileStream stream = new FileStream( file, FileMode.Open, FileAccess.Read ) )
			{
				return FromStream( device, stream );
			}
		}

		// Fails when the stream does not hold a picture.
		public static Texture FromStream( Device device, Stream stream )
		{
			using ( Image image = Image.FromStream( stream ) )
			{
				return new Texture( new Bitmap( image ) );
			}
		}
	}

	// Lock hands out the same array every time, so what is written into it stays.
	public class GraphicsBuffer : Resource
	{
		internal Array _data;

		public Array Lock( int offset, LockFlags flags ) { return _data; }
		public void Unlock() {}
	}

	public class VertexBuffer : GraphicsBuffer
	{
		public VertexBuffer( Type type, int count, Device device, Usage usage, VertexFormats format, Pool pool )
		{
			_data = Array.CreateInstance( type, count );
		}
	}

	public class IndexBuffer : GraphicsBuffer
	{
		public IndexBuffer( Type type, int count, Device device, Usage usage, Pool pool )
		{
			_data = Array.CreateInstance( type, count );
		}
	}

	public struct VertexElement
	{
		public static readonly VertexElement VertexDeclarationEnd = new VertexElement( 0xFF, 0, DeclarationType.Unused, DeclarationMethod.Default, DeclarationUsage.Position, 0 );

		public short Stream, Offset;
		public DeclarationType DeclarationType;
		public DeclarationMethod DeclarationMethod;
		public DeclarationUsage DeclarationUsage;
		public byte UsageIndex;

		public VertexElement( short stream, short offset, DeclarationType type, DeclarationMethod method, DeclarationUsage usage, byte usage_index )
		{
			Stream = stream;
			Offset = offset;
			DeclarationType = type;
			DeclarationMethod = method;
			DeclarationUsage = usage;
			UsageIndex = usage_index;
		}
	}

	public class VertexDeclaration : Resource
	{
		internal VertexElement[] _elements;

		public VertexDeclaration( Device device, VertexElement[] elements ) { _elements = elements; }
	}

	public class Include {}

	public class GraphicsStream : MemoryStream
	{
		public GraphicsStream( byte[] data ) : base( data ) {}
	}

	// Shader text is kept as it is given; no shader runs.
	public class ShaderLoader
	{
		public static GraphicsStream FromString( string source, Include include, ShaderFlags flags )
		{
			return new GraphicsStream( System.Text.Encoding.ASCII.GetBytes( source ) );
		}
	}

	public class VertexShader : Resource
	{
		internal GraphicsStream _code;

		public VertexShader( Device device, GraphicsStream code ) { _code = code; }
	}

	public class PixelShader : Resource
	{
		internal GraphicsStream _code;

		public PixelShader( Device device, GraphicsStream code ) { _code = code; }
	}

	public class Sprite {}

	// Draws with its System.Drawing font into the device's current target.
	public class Font : Resource
	{
		protected Device _device;
		protected System.Drawing.Font _font;

		public Font( Device device, System.Drawing.Font font )
		{
			_device = device;
			_font = font;
		}

		public int DrawText( Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color )
		{
			Bitmap target = _device.GetRenderTarget( 0 )._bitmap;
			if ( target == null ) return 0;
			StringFormat string_format = new StringFormat();
			if ( ( format & DrawTextFormat.Center ) != 0 ) string_format.Alignment = StringAlignment.Center;
			if ( ( format & DrawTextFormat.VerticalCenter ) != 0 ) string_format.LineAlignment = StringAlignment.Center;
			using ( Graphics g = Graphics.FromImage( target ) )
			using ( SolidBrush brush = new SolidBrush( color ) )
			{
				g.DrawString( text, _font, brush, rect, string_format );
				return (int)g.MeasureString( text, _font, rect.Width, string_format ).Height;
			}
		}
	}
}
