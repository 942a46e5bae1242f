/*
 * Holds one triangle mesh read from an Importer stream and turns it into two Direct3D vertex
 * buffers. The first is a triangle list with flat face normals and texture coordinates, and the
 * second is a line list of the edges flagged as visible. LoadMesh must run first, and
 * CreateD3DBuffer then builds both buffers on a device. Only after that can DisplayStencil,
 * DisplayEdge or Display draw. The per-vertex normals that ComputeNormals keeps in _normals are
 * not used by the buffers, which take face normals from Normal.
 */
using System;
using System.Drawing ;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D; 
using Device=Microsoft.DirectX.Direct3D.Device;


namespace XnfoLauncher.Scene
{
	public class D3DMesh
	{
		protected Vector2[] _mapping;
		protected Vector3[] _vertices;
		protected Vector3[]	_normals;
		protected int[] _faces;
		protected int[] _edges;

		protected VertexBuffer _vb=null;
		protected VertexBuffer _lb=null;
		protected int _edge_count=0;
		protected Device _device;

		public string _name;
		public Matrix _matrix;
		public bool _have_mapping; 
		public int _material;

		public D3DMesh()
		{}

		/// <summary>
		/// Edge flags are packed ten faces to an int, three bits per face. For example, face 23,
		/// edge 2 sits in word 2 at bit 3*3+2 = 11.
		/// </summary>
		public int bit_shift(int face, int number)
		{
			return	1<<(3*(face%10)+number);
		}

		/// <summary>
		/// f is a face number and p the edge, 0 to 2: edge 0 joins corners 0 and 1, edge 1 joins 1
		/// and 2, and edge 2 joins 2 and 0.
		/// </summary>
		public bool Edge(int f, int p)
		{
			return (_edges[f/10]&bit_shift(f,p))!=0;
		}

		/// <summary>
		/// i is the index in _faces of the face's first corner, a multiple of 3, not the face
		/// number. The cross product follows the winding of the three corners, and unnormalised its
		/// length is twice the triangle's area.
		/// </summary>
		public Vector3 Normal(int i, bool normalized)
		{
			Vector3 v1 = _vertices[_faces[i]]; 
			Vector3 v2 = _vertices[_faces[i+1]]; 
			Vector3 v3 = _vertices[_faces[i+2]]; 

			Vector3 norm1 = v2 - v1; 
			Vector3 norm2 = v3 - v1; 
			Vector3 norm3 = Vector3.Cross(norm1,norm2); 

			if(normalized)
			{
				norm3 = Vector3.Normalize(norm3);
			}

			return norm3;
		}

		/// <summary>
		/// One normal per vertex: the normalised sum of the normals of the faces that use it.
		/// </summary>
		public void ComputeNormals()
		{
			// Unnormalised face normals are summed, so larger faces weigh more in each vertex's
			// normal.
			_normals = new Vector3[_vertices.Length];

			for (int i=0; i<_faces.Length; i+=3)
			{
				Vector3 norm = Normal(i, false);

				for (int j=0; j<3; j++)
				{
					_normals[_faces[i+j]] += norm;
				}
			}

			for (int i=0; i<_normals.Length; i++)
			{
				_normals[i] = Vector3.Normalize(_normals[i]);
			}
		}

		public void LoadMesh(Importer imp)
		{
			// The read order is the file layout: matrix, vertex and face counts, mapping flag,
			// vertices each followed by its UV when mapped, face indices, edge words, then
			// material.
			_matrix = imp.read_matrix();
			int vcount = imp.read_int();		
			int fcount = imp.read_int();
			_have_mapping=(imp.read_int()!=0);

			_vertices = new Vector3[vcount];
			// Allocated even without mapping, in which case it stays all zero.
			_mapping = new Vector2[vcount];
			int i; 

			for (i=0; i<vcount; i++)
			{	
				_vertices[i] = imp.read_vector();
				if (_have_mapping) {
					_mapping[i] = imp.read_point();
				}
			}

			// Three indices per face.
			_faces = new int[fcount*3];
			for (i=0; i<fcount*3; i++) {
				_faces[i] = (int)imp.read_uint();
			}

			int ecount = imp.read_int();
			_edges = new int [ecount];

			for (int j=0; j<ecount; j++)
				_edges[j] = (int)imp.read_uint();

			_material = imp.read_int();
			ComputeNormals();
		}

		public void DisplayStencil(Device device)
		{
			// Uses whatever world transform the device already holds.
			device.SetStreamSource(0,_vb,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionNormalTextured)));
			device.VertexFormat = CustomVertex.PositionNormalTextured.Format;
			device.DrawPrimitives(PrimitiveType.TriangleList, 0, _faces.Length/3 ); 
		}

		public void DisplayEdge(Device device)
		{
			device.Transform.World = _matrix;	
			// Lighting is turned off so the lines show their vertex colour, then turned back on
			// whatever it was before.
			device.RenderState.Lighting=false;
			device.SetStreamSource(0,_lb,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionColored)));
			device.VertexFormat = CustomVertex.PositionColored.Format;
			device.DrawPrimitives(PrimitiveType.LineList, 0, _edge_count );
			device.RenderState.Lighting=true;
		}

		public void Display(Device device)
		{
			// Also sets the world transform to _matrix, which the triangles below reuse.
			DisplayEdge(device);

			device.SetStreamSource(0,_vb,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionNormalTextured)));
			device.VertexFormat = CustomVertex.PositionNormalTextured.Format;
			device.DrawPrimitives(PrimitiveType.TriangleList, 0, _faces.Length/3 ); 
		}

		public void CreateD3DBuffer(Device device)
		{
			_vb = new VertexBuffer(
				typeof(CustomVertex.PositionNormalTextured), 
				_faces.Length*3, device, Usage.None, 
				CustomVertex.PositionNormalTextured.Format, 
				Pool.Managed);

			CustomVertex.PositionNormalTextured[] verts = 
				(CustomVertex.PositionNormalTextured[])_vb.Lock(0, LockFlags.None);

			// Triangles are not indexed: vertex i+j is corner j of the face starting at i. Every
			// face therefore gets its own copies of shared vertices, and shading is flat.
			for (int i=0; i<_faces.Length; i+=3) 
			{
				Vector3 norm = Normal(i, true);

				for (int j=0; j<3; j++)
				{
					int nf  = _faces[i+j];
					Vector3 vertex = _vertices[nf];
					verts[i+j].X = vertex.X;
					verts[i+j].Y = vertex.Y;
					verts[i+j].Z = vertex.Z;
					verts[i+j].Nx = norm.X;
					verts[i+j].Ny = norm.Y;
					verts[i+j].Nz = norm.Z;
					Vector2 map;

					if (_have_mapping)
					{	
						map = _mapping[nf];
					}
					else
					{
						map = new Vector2(0.0f,0.0f);
					}
					verts[i+j].Tu = map.X;
					verts[i+j].Tv = map.Y;
				}
			}

			_vb.Unlock();

			// A first pass counts the flagged edges so the line buffer can be sized at two
			// vertices per edge before the second pass fills it.
			int lc = 0;
			for (int i2=0; i2<_faces.Length/3; i2++)
			{
				if (Edge(i2,0) == true)
					lc++;
				if (Edge(i2,1) == true)
					lc++;
				if (Edge(i2,2) == true)
					lc++;
			}

			_lb = new VertexBuffer(
				typeof(CustomVertex.PositionColored), 
				lc*2, device, Usage.None, 
				CustomVertex.PositionColored.Format, 
				Pool.Managed);

			CustomVertex.PositionColored[] line = 
				(CustomVertex.PositionColored[])_lb.Lock(0, LockFlags.None);

			_edge_count=lc;
			lc=0;

			for (int i2=0; i2<_faces.Length/3; i2++)
			{
				int	color = 0x663300;
				int face = i2 * 3;
				// Every edge endpoint is scaled by this factor toward the mesh's local origin.
				float factor = 0.9999F;

				if (Edge(i2,0) == true)
				{
					line[lc].X = _vertices[_faces[face]].X * factor;
					line[lc].Y = _vertices[_faces[face]].Y * factor;
					line[lc].Z = _vertices[_faces[face]].Z * factor;
					line[lc].Color = color;
					lc++;

					line[lc].X = _vertices[_faces[face+1]].X * factor;
					line[lc].Y = _vertices[_faces[face+1]].Y * factor;
					line[lc].Z = _vertices[_faces[face+1]].Z * factor;
					line[lc].Color = color;
					lc++;
				}

				if (Edge(i2,1) == true)
				{
					line[lc].X = _vertices[_faces[face+1]].X * factor;
					line[lc].Y = _vertices[_faces[face+1]].Y * factor;
					line[lc].Z = _vertices[_faces[face+1]].Z * factor;
					line[lc].Color = color;
					lc++;

					line[lc].X = _vertices[_faces[face+2]].X * factor;
					line[lc].Y = _vertices[_faces[face+2]].Y * factor;
					line[lc].Z = _vertices[_faces[face+2]].Z * factor;
					line[lc].Color = color;
					lc++;
				}

				if (Edge(i2,2) == true)
				{
					line[lc].X = _vertices[_faces[face+2]].X * factor;
					line[lc].Y = _vertices[_faces[face+2]].Y * factor;
					line[lc].Z = _vertices[_faces[face+2]].Z * factor;
					line[lc].Color = color;
					lc++;

					line[lc].X = _vertices[_faces[face]].X * factor;
					line[lc].Y = _vertices[_faces[face]].Y * factor;
					line[lc].Z = _vertices[_faces[face]].Z * factor;
					line[lc].Color = color;
					lc++;
				}
			}

			_lb.Unlock();
		}
	}

}
