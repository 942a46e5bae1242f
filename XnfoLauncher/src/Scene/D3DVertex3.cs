/*
 * A plain vertex record holding a position, a normal and one u,v texture pair as public floats.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace XnfoLauncher.Scene
{
    /// <summary>
    /// Summary description for D3DVertex.
    /// </summary>
    public class D3DVertex3
    {
	    public float x;
		public float y;
		public float z;
		public float nx;
		public float ny;
		public float nz;
		public float u;
		public float v;
    }
}
