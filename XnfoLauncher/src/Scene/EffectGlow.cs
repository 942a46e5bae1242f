/*
 * Makes a glow by rendering Scene.DisplayEdge into a small render target, then blurring it with a
 * separable Gaussian in two passes between two textures. Each pass draws a full-target quad
 * several times, four taps per draw. The vertex shader shifts the texture coordinates by c4-c7,
 * and the pixel shader weights the four samples by c0-c3. Pass one blurs along u from surface 1
 * into surface 2, and pass two blurs along v back into surface 1. That result is then blended over
 * the caller's restored render target.
 */
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft;
using Microsoft.DirectX.Direct3D;
using XnfoLauncher;
using XnfoLauncher.Scene;

namespace XnfoLauncher.Scene
{
	public class EffectGlow
	{
		/// <summary>
		/// The two targets swap between reading and writing from pass to pass.
		/// </summary>
		public Texture _glow_surface_1;
		public Texture _glow_surface_2;
		/// <summary>
		/// Sized like the targets, because Direct3D needs the depth surface to be at least as large
		/// as the bound render target.
		/// </summary>
		public Surface _glow_depth;
		private PixelShader _glow_pixel_shader;
		private VertexShader _glow_vertex_shader;
	    public bool _render_ok = false;
		private VertexBuffer _quad;
		protected VertexDeclaration _vertex_declaration;
		protected GaussianBlur _gaussian_blur;
		private Vector4[] _mapping;
		protected float _texel_width;
		protected float _texel_height;
		public EffectParticule _particule = null;
		/// <summary>
		/// Identity matrix uploaded to c0-c3 so the clip-space quad passes through unchanged.
		/// </summary>
		private Matrix[] _full_coverage_matrix;
		/// <summary>
		/// Position through the matrix in c0-c3; four texture coordinates, the vertex's own plus the
		/// offsets in c4-c7.
		/// </summary>
		protected const string _vertex_shader_text =
			"vs_1_1\n" +
			"dcl_position v0\n" +
			"dcl_texcoord v1\n" +
			"m4x4 oPos, v0, c0\n" +
			"add oT0, v1, c4\n" +
			"add oT1, v1, c5\n" +
			"add oT2, v1, c6\n" +
			"add oT3, v1, c7\n";
		/// <summary>
		/// The four samples weighted by c0-c3, summed.
		/// </summary>
		protected const string _pixel_shader_text =
			"ps_1_1\n" +
			"tex t0\n" +
			"tex t1\n" +
			"tex t2\n" +
			"tex t3\n" +
			"mul r0, t0, c0\n" +
			"mad r0, t1, c1, r0\n" +
			"mad r0, t2, c2, r0\n" +
			"mad r0, t3, c3, r0\n";
		/// <summary>
		/// On any failure the message is shown and Destroy leaves _render_ok false, so RenderGlow
		/// draws nothing.
		/// </summary>
		public EffectGlow(Device device,int type)
		{
			try
			{
				Destroy();
				_gaussian_blur = new GaussianBlur();
				_gaussian_blur.SetFlareLook(type);
				// 128 or 256, depending on the SetFlareLook preset.
				int size = _gaussian_blur._texture_size;
				_glow_surface_1 = new Texture(device,size,size,1,Usage.RenderTarget,Format.A8R8G8B8,Pool.Default);
				_glow_surface_2 = new Texture(device,size,size,1,Usage.RenderTarget,Format.A8R8G8B8,Pool.Default);
				_glow_depth = device.CreateDepthStencilSurface(size,size,DepthFormat.D24S8,MultiSampleType.None,0,true);
				_texel_width = 1.0f / size;
				_texel_height = 1.0f / size;
				CreateShaderDeclaration(device);
				// The quad is given in clip space, so the identity matrix lays it over the whole
				// target; v runs down the target.
				_quad = new VertexBuffer(typeof(CustomVertex.PositionTextured),4,device,Usage.WriteOnly,CustomVertex.PositionTextured.Format,Pool.Default);
				CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[]) _quad.Lock(0,LockFlags.None);
				verts[0] = new CustomVertex.PositionTextured(-1.0f, 1.0f,0.0f,0.0f,0.0f);
				verts[1] = new CustomVertex.PositionTextured( 1.0f, 1.0f,0.0f,1.0f,0.0f);
				verts[2] = new CustomVertex.PositionTextured( 1.0f,-1.0f,0.0f,1.0f,1.0f);
				verts[3] = new CustomVertex.PositionTextured(-1.0f,-1.0f,0.0f,0.0f,1.0f);
				_quad.Unlock();
				_full_coverage_matrix = new Matrix[] { Matrix.Identity };
				_glow_vertex_shader = new VertexShader(device,ShaderLoader.FromString(_vertex_shader_text,null,ShaderFlags.None));
				_glow_pixel_shader = new PixelShader(device,ShaderLoader.FromString(_pixel_shader_text,null,ShaderFlags.None));
				// pix_mult fills c0-c3 of the pixel shader as four float4s, one weight per tap
				// repeated in every channel. mapping fills the vertex shader offsets c4-c7.
				pix_mult = new float[16];
				mapping = new Vector4[4];
				_mapping = new Vector4[4];
				// The final composite samples with the half-texel offset alone.
				for(int i=0;i<4;i++)
					_mapping[i] = new Vector4(_texel_width * 0.5f,_texel_height * 0.5f,0.0f,0.0f);
				_render_ok = true;
			}
			catch (System.Exception exp)
			{
				MessageBox.Show(exp.Message,"Error in EffectGlow::EffectGlow");
				Destroy();
			}
		}
		/// <summary>
		/// Layout matches CustomVertex.PositionTextured: a float3 position at byte 0 and a float2
		/// texture coordinate at byte 12.
		/// </summary>
		public void CreateShaderDeclaration(Device d3d_device)
		{
			VertexElement[] VertexElems = new VertexElement[] 
			{
				new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position , 0),
				new VertexElement(0, 12, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate ,0),
				VertexElement.VertexDeclarationEnd
			};
			_vertex_declaration = new VertexDeclaration(d3d_device,VertexElems);
		}
   
		public void Destroy()
		{
			if(_glow_surface_1!=null)
				_glow_surface_1.Dispose();
			if(_glow_surface_2!=null)
				_glow_surface_2.Dispose();		
			if(_glow_depth!=null)
				_glow_depth.Dispose();
			if(_glow_pixel_shader != null)
				_glow_pixel_shader.Dispose();
			if(_glow_vertex_shader != null)
				_glow_vertex_shader.Dispose();
			if(_quad != null)
				_quad.Dispose();
			if(_vertex_declaration != null)
				_vertex_declaration.Dispose();
			_gaussian_blur = null;
			_vertex_declaration = null;
			_quad = null;
			_glow_vertex_shader = null;
			_glow_pixel_shader = null;
			_glow_depth = null;
			_glow_surface_1 = null;
			_glow_surface_2 = null;			
			_render_ok = false;
			_particule = null;
		}

		protected float[] pix_mult;
		protected Vector4[] mapping;
		/// <summary>
		/// Hold the caller's render target and depth surface so they can be put back at the end.
		/// </summary>
		protected Surface old_render;
		protected Surface old_depth;
		public void RenderGlow(Device device,Scene scene)
		{
			old_render = device.GetRenderTarget(0);
			old_depth = device.DepthStencilSurface ;
			// Even when not ready, the references taken by the two getters above are released.
			if(!_render_ok)
			{
				old_render.Dispose();
				old_depth.Dispose();
				return ;
			}
			Surface glow_level_1 = _glow_surface_1.GetSurfaceLevel(0);
			Surface glow_level_2 = _glow_surface_2.GetSurfaceLevel(0);
			// Linear filtering blends taps that fall between texels, and clamping keeps offset
			// taps from wrapping to the opposite edge.
			for(int i=0;i<4;i++)
			{
				device.SamplerState[i].AddressU = TextureAddress.Clamp;
				device.SamplerState[i].AddressV = TextureAddress.Clamp;    
				device.SamplerState[i].MagFilter = TextureFilter.Linear;
				device.SamplerState[i].MinFilter = TextureFilter.Linear;
				device.SamplerState[i].MipFilter = TextureFilter.Linear;
			}
			  //////////////////////
             /// firstly generate
            device.SetRenderTarget(0,glow_level_1);
			// The glow depth surface replaces the caller's, so DisplayEdge renders at the glow
			// size.
			device.DepthStencilSurface = _glow_depth;
			device.Clear(ClearFlags.ZBuffer | ClearFlags.Target, Color.Black , 1.0f, 1);
			scene.DisplayEdge(device);
			
			// Depth testing is off because the quads cover the whole target.
			device.RenderState.ZBufferEnable = false;
			device.RenderState.ZBufferWriteEnable = false;
			device.RenderState.CullMode = Cull.None;
 
			device.VertexShader = _glow_vertex_shader;
			device.PixelShader = _glow_pixel_shader;
			device.VertexDeclaration = _vertex_declaration;
			device.VertexFormat = CustomVertex.PositionTextured.Format;
			device.SetVertexShaderConstant(0,_full_coverage_matrix);
          
			device.SetRenderTarget(0,glow_level_2);
			device.SetStreamSource(0,_quad,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionTextured)));
			
			// The first four-tap draw of each pass overwrites the target. Once i reaches 4,
			// blending One/One adds each later draw. Example, type 0: 27 taps pad to 28, giving
			// seven draws: one overwrite and six adds.
			device.RenderState.AlphaBlendEnable = false;
			device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.One;
			device.SetTexture(0,_glow_surface_1);
			device.SetTexture(1,_glow_surface_1);
			device.SetTexture(2,_glow_surface_1);
			device.SetTexture(3,_glow_surface_1);

			float delta_u,delta_v;

			// A half-texel shift lines Direct3D 9 texel centres up with pixel centres.
			float value_u = _texel_width * 0.5f;
			float value_v = _texel_height * 0.5f;
			for(int i=0;i<_gaussian_blur._real_size;i+=4)
			{
				if(i == 4)
					device.RenderState.AlphaBlendEnable = true;

				for(int j=0;j<4;j++)
				{
					// Every channel, alpha included, gets the same weight scaled by the preset's
					// _color_attenuation.
					float p = _gaussian_blur._elements[i+j].coeff * _gaussian_blur._color_attenuation;
					pix_mult[j * 4 + 0] = p;
					pix_mult[j * 4 + 1] = p;
					pix_mult[j * 4 + 2] = p;
					pix_mult[j * 4 + 3] = p;

					// In this pass dv is always 0 (CreateGaussianBlur sets it), so the taps spread
					// along u only.
					delta_u = _texel_width * _gaussian_blur._elements[i+j].du;
					delta_v = _texel_height * _gaussian_blur._elements[i+j].dv;
					
					mapping[j].X = value_u + delta_u;
					mapping[j].Y = value_v + delta_v;
					mapping[j].Z = 0.0f;
					mapping[j].W = 0.0f;
				}
				device.SetPixelShaderConstant(0,pix_mult);
				device.SetVertexShaderConstant(4,mapping);
				device.DrawPrimitives(PrimitiveType.TriangleFan,0,2);
			}
			device.SetTexture(0,null);
			device.SetTexture(1,null);
			device.SetTexture(2,null);
			device.SetTexture(3,null);
			// second pass
            device.SetRenderTarget(0,glow_level_1);
			// Pass two reads surface 2 and writes back into surface 1. Blending is reset so its
			// first draw overwrites.
			device.SetTexture(0,_glow_surface_2);
			device.SetTexture(1,_glow_surface_2);
			device.SetTexture(2,_glow_surface_2);
			device.SetTexture(3,_glow_surface_2);
			device.RenderState.AlphaBlendEnable = false;
			for(int i=0;i<_gaussian_blur._real_size;i+=4)
			{
				if(i == 4)
					device.RenderState.AlphaBlendEnable = true;
				for(int j=0;j<4;j++)
				{
					float p = _gaussian_blur._elements[i+j].coeff * _gaussian_blur._color_attenuation;
					pix_mult[j * 4 + 0] = p;
					pix_mult[j * 4 + 1] = p;
					pix_mult[j * 4 + 2] = p;
					pix_mult[j * 4 + 3] = p;
					// du and dv swap here, so the same taps now spread along v.
					delta_u = _texel_width * _gaussian_blur._elements[i+j].dv;
					delta_v = _texel_height * _gaussian_blur._elements[i+j].du;

					mapping[j].X = value_u + delta_u;
					mapping[j].Y = value_v + delta_v;
					mapping[j].Z = 0.0f;
					mapping[j].W = 0.0f;
				}
				device.SetPixelShaderConstant(0,pix_mult);
				device.SetVertexShaderConstant(4,mapping);
				device.DrawPrimitives(PrimitiveType.TriangleFan,0,2);
			}
					
			// The glow vertex shader stays bound for the final quad. The texture stage below
			// supplies the colour in place of the pixel shader.
			device.PixelShader = null;
			device.SetRenderTarget(0,old_render);
			device.DepthStencilSurface = old_depth;
			// The references taken above are released; the device keeps its own to the restored surfaces.
			old_render.Dispose();
			old_depth.Dispose();
			glow_level_1.Dispose();
			glow_level_2.Dispose();
			// SourceBlend and DestinationBlend are still One, so the blurred surface 1 is added
			// onto the restored target.
			device.SetTexture(0,_glow_surface_1);
			device.RenderState.AlphaBlendEnable = true;

			device.SetVertexShaderConstant(0,_full_coverage_matrix);
			device.SetVertexShaderConstant(4,_mapping);
			device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
			device.TextureState[0].ColorArgument1 = TextureArgument.Texture;
			device.TextureState[0].AlphaOperation = TextureOperation.Disable;
			device.TextureState[1].ColorOperation = TextureOperation.Disable;
			device.DrawPrimitives(PrimitiveType.TriangleFan,0,2);
			device.VertexShader = null;
			device.VertexDeclaration = null;
			// Puts culling, blending and depth back to the states this method switched off or
			// changed, and sets stage 0 back to modulate.
			device.RenderState.CullMode = Cull.CounterClockwise;
			device.RenderState.AlphaBlendEnable = false;
			device.RenderState.ZBufferEnable = true;
			device.RenderState.ZBufferWriteEnable = true;

			device.SetTexture(0,null);
			device.TextureState[0].ColorOperation = TextureOperation.Modulate;
			device.TextureState[0].AlphaOperation = TextureOperation.Disable;
		}
	}
}
