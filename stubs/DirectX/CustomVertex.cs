// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D): the vertex layouts that the launcher
// fills. Not the real library.
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
	public class CustomVertex
	{
		[StructLayout( LayoutKind.Sequential )]
		public struct PositionNormalTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
			public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;

			/// <summary>
			/// Positions and normals are set through these methods in this stub, while the real
			/// structs expose them as Position and Normal properties of type Vector3.
			/// </summary>
			public void SetPosition( Vector3 v ) { X = v.X; Y = v.Y; Z = v.Z; }
			public void SetNormal( Vector3 v ) { Nx = v.X; Ny = v.Y; Nz = v.Z; }
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct PositionColored
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
			public float X, Y, Z;
			public int Color;

			public void SetPosition( Vector3 v ) { X = v.X; Y = v.Y; Z = v.Z; }
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct PositionTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
			public float X, Y, Z, Tu, Tv;

			public PositionTextured( float x, float y, float z, float u, float v ) { X = x; Y = y; Z = z; Tu = u; Tv = v; }
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct TransformedColoredTextured
		{
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;
			public float X, Y, Z, Rhw;
			public int Color;
			public float Tu, Tv;
		}
	}
}
