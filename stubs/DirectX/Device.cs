// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D): a plain device, not the real library.
// It keeps a back buffer, a Bitmap of the presentation size, that Clear fills, that the screen
// quads of pretransformed vertices and Font.DrawText draw into, and that Present shows on the
// device's window. Every other call (3D geometry, shaders, lights, fog, states, transforms) is
// accepted and its value kept, and nothing is drawn for it. It never reports a lost device.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public class DeviceLostException : DirectXException {}
	public class DeviceNotResetException : DirectXException {}

	public class PresentParameters
	{
		public bool Windowed;
		public Control DeviceWindow;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public int BackBufferCount;
		public Format BackBufferFormat;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
		public MultiSampleType MultiSample;
		public int MultiSampleQuality;
	}

	public class Light
	{
		public LightType Type;
		public Color Diffuse;
		public Color Specular;
		public Vector3 Position;
		public Vector3 Direction;
		public float Attenuation0;
		public float Range;
		public bool Enabled;

		/// <summary>
		/// Commit does nothing in this stub, unlike Managed DirectX, where it sends the light's
		/// settings to the device.
		/// </summary>
		public void Commit() {}
	}

	public struct Material
	{
		public Color Emissive, Ambient, Diffuse, Specular;
		public float SpecularSharpness;
	}

	public class Transforms
	{
		public Matrix World, View, Projection;
	}

	public class RenderStates
	{
		public bool FogEnable, Lighting, SpecularEnable, AlphaBlendEnable, ZBufferEnable, ZBufferWriteEnable;
		public Color FogColor, Ambient;
		public float FogDensity;
		public FogMode FogVertexMode;
		public Blend SourceBlend, DestinationBlend;
		public Cull CullMode;
		public FillMode FillMode;
	}

	public class SamplerStates
	{
		public TextureFilter MinFilter, MagFilter, MipFilter;
		public TextureAddress AddressU, AddressV;
	}

	public class TextureStates
	{
		public TextureOperation ColorOperation, AlphaOperation;
		public TextureArgument ColorArgument1;
	}

	public class Device : IDisposable
	{
		public event CancelEventHandler DeviceResizing;

		public readonly RenderStates RenderState = new RenderStates();
		public readonly Transforms Transform = new Transforms();
		public readonly Light[] Lights = new Light[ 8 ];
		public readonly SamplerStates[] SamplerState = new SamplerStates[ 8 ];
		public readonly TextureStates[] TextureState = new TextureStates[ 8 ];
		public Material Material;
		public VertexFormats VertexFormat;
		public IndexBuffer Indices;
		public VertexShader VertexShader;
		public PixelShader PixelShader;
		public VertexDeclaration VertexDeclaration;
		public Surface DepthStencilSurface = new Surface( null );

		protected PresentParameters _present;
		protected Control _window;
		protected Surface _back_buffer;
		protected Surface _target;
		protected VertexBuffer _stream;
		protected Texture[] _textures = new Texture[ 8 ];
		protected Hashtable _constants = new Hashtable();

		public Device( int adapter, DeviceType type, Control window, CreateFlags flags, PresentParameters[] present )
		{
			for ( int i = 0; i < 8; i++ )
			{
				Lights[ i ] = new Light();
				SamplerState[ i ] = new SamplerStates();
				TextureState[ i ] = new TextureStates();
			}
			_window = present[ 0 ].DeviceWindow ?? window;
			Reset( present );
		}

		public PresentParameters PresentationParameters { get { return _present; } }

		public void Reset( PresentParameters[] present )
		{
			_present = present[ 0 ];
			int width = _present.BackBufferWidth > 0 ? _present.BackBufferWidth : _window.ClientSize.Width;
			int height = _present.BackBufferHeight > 0 ? _present.BackBufferHeight : _window.ClientSize.Height;
			_back_buffer = _target = new Surface( new Bitmap( width, height ) );
		}

		public void TestCooperativeLevel() {}

		public Surface CreateDepthStencilSurface( int width, int height, DepthFormat format, MultiSampleType multisample, int quality, bool discard )
		{
			return new Surface( null );
		}

		public Surface GetRenderTarget( int index ) { return _target; }
		public void SetRenderTarget( int index, Surface target ) { _target = target; }
		public void SetTexture( int stage, Texture texture ) { _textures[ stage ] = texture; }

		/// <summary>
		/// The offset and stride are ignored here, while Direct3D reads the stream from that byte
		/// offset with that stride.
		/// </summary>
		public void SetStreamSource( int stream, VertexBuffer buffer, int offset ) { _stream = buffer; }
		public void SetStreamSource( int stream, VertexBuffer buffer, int offset, int stride ) { _stream = buffer; }

		public void SetVertexShaderConstant( int register, Matrix[] data ) { _constants[ "c" + register ] = data; }
		public void SetVertexShaderConstant( int register, Vector4[] data ) { _constants[ "c" + register ] = data; }
		public void SetPixelShaderConstant( int register, float[] data ) { _constants[ "p" + register ] = data; }

		public void Clear( ClearFlags flags, Color color, float z, int stencil )
		{
			// Only the colour target is filled here, and the ZBuffer and Stencil flags and the z
			// and stencil values are ignored, while Direct3D clears those buffers too.
			if ( _target._bitmap == null || ( flags & ClearFlags.Target ) == 0 ) return;
			using ( Graphics g = Graphics.FromImage( _target._bitmap ) )
			{
				g.Clear( color );
			}
		}

		public void BeginScene() {}
		public void EndScene() {}

		// Only a screen quad of pretransformed vertices is drawn: the picture of the texture at
		// stage 0 when there is one, else its rectangle in the colour and alpha of its first vertex.
		public void DrawPrimitives( PrimitiveType type, int start, int count )
		{
			// The type, start and count are ignored in this stub, because the rectangle bounds
			// every vertex in the bound buffer, while Direct3D draws count primitives beginning at
			// start.
			CustomVertex.TransformedColoredTextured[] verts = _stream == null ? null : _stream._data as CustomVertex.TransformedColoredTextured[];
			if ( verts == null || _target._bitmap == null ) return;
			float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
			foreach ( CustomVertex.TransformedColoredTextured v in verts )
			{
				left = Math.Min( left, v.X );
				top = Math.Min( top, v.Y );
				right = Math.Max( right, v.X );
				bottom = Math.Max( bottom, v.Y );
			}
			RectangleF rect = RectangleF.FromLTRB( left, top, right, bottom );
			using ( Graphics g = Graphics.FromImage( _target._bitmap ) )
			{
				if ( _textures[ 0 ] != null && _textures[ 0 ]._bitmap != null )
				{
					g.DrawImage( _textures[ 0 ]._bitmap, rect );
					return;
				}
				using ( SolidBrush brush = new SolidBrush( Color.FromArgb( verts[ 0 ].Color ) ) )
				{
					g.FillRectangle( brush, rect );
				}
			}
		}

		public void DrawIndexedPrimitives( PrimitiveType type, int base_vertex, int min_index, int num_vertices, int start_index, int count ) {}

		public void Present()
		{
			using ( Graphics g = _window.CreateGraphics() )
			{
				g.DrawImage( _back_buffer._bitmap, 0, 0 );
			}
		}

		/// <summary>
		/// Dispose does nothing in this stub, unlike Managed DirectX, where it releases the device.
		/// </summary>
		public void Dispose() {}
	}
}
