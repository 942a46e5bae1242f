/*
 * Draws screen-space rectangles through Direct3D, with one colour and alpha and optionally a
 * texture, for overlays such as fades and thumbnails. The constructor allocates a single
 * four-vertex dynamic buffer in the default pool. Each Draw call rewrites that buffer, turns on
 * alpha blending, turns off depth, lighting and fog, draws, and then resets those states.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace XnfoLauncher
{
public class Rect2d : IDisposable
{
    VertexBuffer _vb_rect = null;

    public Rect2d(Device dev)
    {
	_vb_rect = new VertexBuffer(typeof(CustomVertex.TransformedColoredTextured),
				    4, dev, Usage.Dynamic,
				    CustomVertex.TransformedColoredTextured.Format,
				    Pool.Default);
    }
    /// <summary>
    /// The texture is bound to stage 0 and is still bound when the call returns.
    /// </summary>
    public void Draw(Device dev, Rectangle rect,float alpha,Color c,Texture texture)
    {
    	dev.SetTexture(0,texture);
	Draw(dev,rect,alpha,c);
    }
    public void Draw(Device dev, Rectangle rect,float alpha,Color c)
    {
	if (alpha < 0.0f) alpha = 0;
	if (alpha > 1.0f) alpha = 1;
	// Lock the vertex buffer
	CustomVertex.TransformedColoredTextured[] verts =
	    (CustomVertex.TransformedColoredTextured[]) _vb_rect.Lock(0,0);
	// Point A
	verts[0].X = rect.Left; verts[0].Y = rect.Top;
	// Point B
	verts[1].X = rect.Right; verts[1].Y = rect.Top;
	// Point C
	verts[2].X = rect.Left; verts[2].Y = rect.Bottom;
	// Point D
	verts[3].X = rect.Right; verts[3].Y = rect.Bottom;
	
	// Each corner maps to the matching corner of the texture, so the whole image is stretched over
	// the rectangle.
	verts[0].Tu = 0.0f; verts[0].Tv = 0.0f;
	verts[1].Tu = 1.0f; verts[1].Tv = 0.0f;
	verts[2].Tu = 0.0f; verts[2].Tv = 1.0f;
	verts[3].Tu = 1.0f; verts[3].Tv = 1.0f;
	
	for(int i = 0; i < verts.Length; i++)
	{
	    verts[i].Z = 0.0f;  
	    verts[i].Rhw = 1.0f;  // Needed for prescaled geometry
	    // Alpha 0.5 gives byte 127 (0.5*255 truncated), so colour c is drawn half transparent over
	    // what is behind it.
	    verts[i].Color = System.Drawing.Color.FromArgb((int)(alpha*255.0f),c).ToArgb();
	}
	_vb_rect.Unlock();
	    
        dev.RenderState.AlphaBlendEnable = true;
	dev.RenderState.SourceBlend = Blend.SourceAlpha;
    	dev.RenderState.DestinationBlend = Blend.InvSourceAlpha;

	dev.RenderState.ZBufferEnable = false ;
        dev.RenderState.Lighting = false ;
        dev.RenderState.FogEnable = false ;
	
        dev.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
        dev.SetStreamSource(0,_vb_rect, 0);
	
        // The four-vertex strip gives two triangles, A,B,C and B,C,D, which together cover the
        // rectangle.
        dev.DrawPrimitives(PrimitiveType.TriangleStrip, 0,2);

        // These states are set to fixed values, not to whatever they were before the call.
        dev.RenderState.AlphaBlendEnable = false;
        dev.RenderState.ZBufferEnable = true;
        dev.RenderState.Lighting = true ;
        dev.RenderState.FogEnable = true ;
    }
    public void Dispose()
    {
	_vb_rect.Dispose();
    }
}
}
