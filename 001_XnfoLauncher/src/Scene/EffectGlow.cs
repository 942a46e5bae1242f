using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft;
using Microsoft.DirectX.Direct3D;
using XnfoLauncher;
using XnfoLauncher.Scene;

namespace XnfoLauncher.Scene
{
	/// <summary>
	/// Glow: draws edges into a texture, blurs it horizontally then vertically using two textures
	/// alternately, and adds the result over the main render target.
	/// </summary>
	public class EffectGlow
	{
		public Texture _glow_surface_1;
		public Texture _glow_surface_2;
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
		private Matrix[] _full_coverage_matrix;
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
		protected Surface old_render;
		protected Surface old_depth;
		/// <summary>
		/// Both the current target and depth surface are saved first, and restored at the end, so
		/// the scene's own rendering continues unchanged.
		/// </summary>
		public void RenderGlow(Device device,Scene scene)
		{
			old_render = device.GetRenderTarget(0);
			old_depth = device.DepthStencilSurface ;
			if(!_render_ok)
				return ;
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
            device.SetRenderTarget(0,_glow_surface_1.GetSurfaceLevel(0));
			device.DepthStencilSurface = _glow_depth;
			device.Clear(ClearFlags.ZBuffer | ClearFlags.Target, Color.Black , 1.0f, 1);
			// The glow source holds only what DisplayEdge draws, on a black background.
			scene.DisplayEdge(device);
			
			device.RenderState.ZBufferEnable = false;
			device.RenderState.ZBufferWriteEnable = false;
			device.RenderState.CullMode = Cull.None;
 
			device.VertexShader = _glow_vertex_shader;
			device.PixelShader = _glow_pixel_shader;
			device.VertexDeclaration = _vertex_declaration;
			device.VertexFormat = CustomVertex.PositionTextured.Format;
			// The same full-screen quad and matrix are used for every blur draw.
			device.SetVertexShaderConstant(0,_full_coverage_matrix);
          
			device.SetRenderTarget(0,_glow_surface_2.GetSurfaceLevel(0));
			device.SetStreamSource(0,_quad,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionTextured)));
			
			device.RenderState.AlphaBlendEnable = false;
			device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.One;
			device.SetTexture(0,_glow_surface_1);
			device.SetTexture(1,_glow_surface_1);
			device.SetTexture(2,_glow_surface_1);
			device.SetTexture(3,_glow_surface_1);

			float delta_u,delta_v;

			// Half a texel offset lines texel centres up with pixel centres.
			float value_u = _texel_width * 0.5f;
			float value_v = _texel_height * 0.5f;
			// Each draw samples 4 taps through texture stages 0-3. The first group overwrites the
			// target. Later groups are added because blending is turned on from i == 4 with
			// One/One. Example: 28 taps takes 7 draws.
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
            device.SetRenderTarget(0,_glow_surface_1.GetSurfaceLevel(0));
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
					// Second pass swaps du and dv, so the same kernel blurs vertically.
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
					
			device.PixelShader = null;
			device.SetRenderTarget(0,old_render);
			device.DepthStencilSurface = old_depth;
			// Composite: the blurred texture is added over the restored back buffer, using the
			// additive blend set above.
			device.SetTexture(0,_glow_surface_1);
			device.RenderState.AlphaBlendEnable = true;

			device.SetVertexShaderConstant(0,_full_coverage_matrix);
			device.SetVertexShaderConstant(4,_mapping);
			device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
			device.TextureState[0].ColorArgument0 = TextureArgument.Texture;
			device.TextureState[0].AlphaOperation = TextureOperation.Disable;
			device.TextureState[1].ColorOperation = TextureOperation.Disable;
			device.DrawPrimitives(PrimitiveType.TriangleFan,0,2);
			device.VertexShader = null;
			device.VertexDeclaration = null;
			// Render state goes back to what the rest of the scene expects.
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
