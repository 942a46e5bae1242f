/*
 * Draws a cloth-like flag as a grid of textured quads whose vertices a ConstraintSystem moves on
 * every frame. The constructor loads the texture and calls CreateFlagBuffer. That method sizes
 * everything from the grid counts, then fills constraints, indices and vertices in that order; the
 * vertex pass also seeds the constraint system's _old_pos. Display lets the constraint system
 * update the vertex buffer, rebuilds normals from the moved positions through the CPU copy of the
 * indices in _ib, and draws a triangle list. Destroy disposes the device resources.
 */
using XnfoLauncher;
using XnfoLauncher.Scene;
using Microsoft.DirectX;
using Microsoft;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

namespace XnfoLauncher.Scene
{
    /// <summary>
    /// Summary description for EffectFlag.
    /// </summary>
    /// 
    public class EffectFlag
    {
        protected Texture _texture_flag = null;
        protected bool _render_ok = false;
        protected VertexBuffer _vb_flag = null;
        protected IndexBuffer _ib_flag = null;
        public CustomVertex.PositionNormalTextured[] _vb;
        public short[] _ib;
        /// <summary>
        /// Holds one point per vertex with the same index, and at most two constraints per point.
        /// </summary>
        protected ConstraintSystem _constraint_system = null;
        /// <summary>
        /// Side length of the flag in world units. Constraint rest lengths use the same factor, so
        /// they match the vertex spacing.
        /// </summary>
        protected const float _scale = 15.0f;

        protected int _num_indices;
        protected int _num_primitive;
        protected int _num_vertices;

		public Texture _current_texture;

        /// <summary>
        /// If buffer creation fails or throws, Destroy disposes whatever texture and buffers were
        /// already made.
        /// </summary>
        public EffectFlag(Device device,string file_name,int size_x,int size_y)
        {
            try
            {
                Destroy(); // clean
                _texture_flag = TextureLoader.FromStream(device,XnfoRes.GetFileStream(file_name));
                if (CreateFlagBuffer(device,size_x,size_y))
				{
					return ;
				}
				Destroy(); // the buffers made before the failure
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(exp.Message , "Error in EffectFlag::EffectFlag");
                Destroy(); // probably has leek
            }
        }
        public void Destroy()
        {
            if (_texture_flag != null)
                _texture_flag.Dispose();
            if (_vb_flag != null)
                _vb_flag.Dispose();
            if (_ib_flag != null)
                _ib_flag.Dispose();
            _texture_flag = null;
            _vb_flag = null;
            _ib_flag = null;
            _render_ok = false;
        }
        /// <summary>
        /// Point (row i, column j) has index i*(size_x+1)+j. Each point is tied to its neighbour
        /// below (index+line_length, rest length trans_y) and to its right (index+1, rest length
        /// trans_x), so the last row and column get one tie and the far corner none. Example with
        /// size_x=size_y=10: trans is 1.5, and point 0 links to 11 and to 1.
        /// </summary>
        public void CreateFlagConstraintSystem(int size_x, int size_y)
        {
            float trans_x,trans_y;
            int line_length = size_x + 1;
            int col_length = 1;
            trans_x = 1.0f / size_x * _scale;
            trans_y = 1.0f / size_y * _scale;
            for(int i=0;i<=size_y;i++)
            {
                for(int j=0;j<=size_x;j++)
                {
                    int current_index;
                    int num_constraint;
                    current_index = i * (size_x + 1) + j;
                    num_constraint = 0;
                    // Column 0 is flagged _moved and the last column _linked.
                    _constraint_system._constrained_point[current_index]._linked = (j == size_x);
                    _constraint_system._constrained_point[current_index]._moved = (j == 0);
                    // Ranges from 0 on row 0 to 1 on the last row.
                    _constraint_system._constrained_point[current_index]._gravity_factor = (float) i / (float) size_y;
                    if (i < size_y)
                    {
                        _constraint_system._constrained_point[current_index].SetConstraint(num_constraint++,current_index + line_length,trans_y);
                    }
                    if (j < size_x)
                    {
                        _constraint_system._constrained_point[current_index].SetConstraint(num_constraint++,current_index + col_length,trans_x);
                    }
                    _constraint_system._constrained_point[current_index]._num_constraint = num_constraint;
                }
            }
        }
        /// <summary>
        /// Places the grid in the plane x=0. Column j sets Y from 3-7.5 to 3+7.5 (x runs from -0.5
        /// to 0.5, times 15), and row i sets Z from -7.5 to 7.5. Must run after the constraint
        /// system exists, because each vertex is also copied into _old_pos.
        /// </summary>
        public void CreateFlagVertexBuffer(Device device ,int size_x,int size_y)
        {
            float x,y,xx,yy,u,v;
            CustomVertex.PositionNormalTextured[] verts;
            verts = (CustomVertex.PositionNormalTextured[]) _vb_flag.Lock(0,LockFlags.None);
            xx = 1.0f / size_x;
            yy = 1.0f / size_y;
            y = -0.5f;
            v = 0.0f;
            int index = 0;
            for(int i=0;i<=size_y;i++)
            {
                x = -0.5f;
                u = 1.0f;
                for(int j=0;j<=size_x;j++)
                {
                    verts[index].SetPosition(new Vector3(0,3 + x * _scale,y * _scale));
                    // UpdateFaceNormal adds to the stored normal rather than replacing it, so this
                    // value seeds the accumulation.
                    verts[index].SetNormal(new Vector3(0,0,1));
                    // The texture is transposed against the grid: Tu follows the row (0 to 1) and
                    // Tv follows the column, falling from 1 to 0.
                    verts[index].Tu = v;
                    verts[index].Tv = u;
					_constraint_system._old_pos[index] = verts[index];
					
                    u-=xx;
                    x+=xx;
                    index++;
                }
                v += yy;
                y+=yy;
            }
            _vb_flag.Unlock();
        }
        /// <summary>
        /// Emits two triangles per cell: (a, a+1, a+W) and (a+W, a+1, a+W+1), where W is size_x+1.
        /// With size_x=2, cell 0 gives 0,1,3 and 3,1,4. Indices are cast to short, so vertex
        /// numbers above 32767 wrap negative.
        /// </summary>
        public void CreateFlagIndexBuffer(Device device ,int size_x,int size_y)
        {
            short[] tab;
            tab = (short[]) _ib_flag.Lock(0,LockFlags.None);
            int index = 0;
            for(int j=0;j<size_y;j++)
            {
                int tmp = j * (size_x + 1);
                for(int i=0;i<size_x;i++)
                {
                    // C# evaluates _ib[index] before tab[index++], so both arrays get the same
                    // slot before index advances. _ib is the copy that UpdateFaceNormal reads.
                    _ib[index] = tab[index++] = (short) (tmp + i);
                    _ib[index] = tab[index++] = (short) (tmp + i + 1);
                    _ib[index] = tab[index++] = (short)(tmp + i + size_x + 1);
                    _ib[index] = tab[index++] = (short) (tmp + i + size_x + 1);
                    _ib[index] = tab[index++] = (short) (tmp + i + 1);
                    _ib[index] = tab[index++] = (short) (tmp + i + size_x + 1 + 1);
                }
            }
            
            _ib_flag.Unlock();
        }
        /// <summary>
        /// Example 10x10 grid: 200 triangles, 600 indices, 121 vertices. The constraints are filled
        /// before the vertices because the vertex pass writes _old_pos. Any exception inside the
        /// try shows a message and returns false.
        /// </summary>
        public bool CreateFlagBuffer(Device device,int size_x,int size_y)
        {
            _num_primitive = size_x * size_y * 2;
            _num_indices = _num_primitive * 3;
            _num_vertices = (size_x + 1) * (size_y + 1);
            _constraint_system = new ConstraintSystem(_num_vertices,2);
            try
            {
                _vb_flag = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured),_num_vertices,device,Usage.None,CustomVertex.PositionNormalTextured.Format,Pool.Default);
                _ib_flag = new IndexBuffer(typeof(short),_num_indices,device,Usage.WriteOnly,Pool.Default);
                _ib = new short[_num_indices];
                CreateFlagConstraintSystem(size_x,size_y);
                CreateFlagIndexBuffer(device,size_x,size_y);
                CreateFlagVertexBuffer(device,size_x,size_y);
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(exp.Message,"Error in EffectFlag::CreateFlagBuffer");
                return false;
            }
            return true;
        }
		/// <summary>
		/// i is the position in _ib of a triangle's first corner. The unnormalized cross product
		/// (v1-v0)x(v2-v0) is added to each corner's current normal, and the sum is renormalized.
		/// Normals are never cleared, so each frame blends into the previous normals.
		/// </summary>
		public void UpdateFaceNormal(int i)
		{
			int index;
			index = _ib[i + 0];
			Vector3 v0 = new Vector3(_vb[index].X , _vb[index].Y , _vb[index].Z);
			index = _ib[i + 1];
			Vector3 v1 = new Vector3(_vb[index].X , _vb[index].Y , _vb[index].Z);
			index = _ib[i + 2];
			Vector3 v2 = new Vector3(_vb[index].X , _vb[index].Y , _vb[index].Z);
			Vector3 normal_v;
			normal_v.X = (v1.Y - v0.Y) * (v2.Z - v0.Z) - (v1.Z - v0.Z) * (v2.Y - v0.Y);
			normal_v.Y = (v1.Z - v0.Z) * (v2.X - v0.X) - (v1.X - v0.X) * (v2.Z - v0.Z);
			normal_v.Z = (v1.X - v0.X) * (v2.Y - v0.Y) - (v1.Y - v0.Y) * (v2.X - v0.X);
			Vector3 vd;
			vd = new Vector3(_vb[index].Nx,_vb[index].Ny,_vb[index].Nz);
			vd += normal_v;
			vd.Normalize();
			_vb[index].SetNormal(vd);
			index = _ib[i + 1];
			vd = new Vector3(_vb[index].Nx,_vb[index].Ny,_vb[index].Nz);
			vd += normal_v;
			vd.Normalize();
			_vb[index].SetNormal(vd);
			index = _ib[i + 0];
			vd = new Vector3(_vb[index].Nx,_vb[index].Ny,_vb[index].Nz);
			vd += normal_v;
			vd.Normalize();
			_vb[index].SetNormal(vd);
		}
		/// <summary>
		/// _vb holds the array from Lock so that UpdateFaceNormal can edit it before Unlock.
		/// Triangles are visited with a stride of three indices.
		/// </summary>
		public void UpdateNormal()
		{
			_vb =  (CustomVertex.PositionNormalTextured[]) _vb_flag.Lock(0,LockFlags.None);
			for(int i=0;i<_num_primitive;i++)
				UpdateFaceNormal(i*3);		
			_vb_flag.Unlock();
		}
		public void SetCurrentTexture(Texture sshot)
		{
			_current_texture = sshot;
		}
        /// <summary>
        /// The constraint step must come before UpdateNormal so the normals match the moved
        /// positions.
        /// </summary>
        public void Display(Device device)
        {
            device.Transform.World = Matrix.Identity;
			_constraint_system.Update(_vb_flag);
			UpdateNormal();
			// With no culling, both faces of the flag are drawn.
			device.RenderState.CullMode=Cull.None;
			device.RenderState.FillMode = FillMode.Solid;
			device.RenderState.Lighting = true;
			device.SetTexture(0,_texture_flag);
			device.VertexFormat = CustomVertex.PositionNormalTextured.Format;
            device.SetStreamSource(0,_vb_flag,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionNormalTextured)));
            device.Indices = _ib_flag;
			device.DrawIndexedPrimitives(PrimitiveType.TriangleList , 0 , 0 , _num_vertices , 0 , _num_primitive);
			device.SetTexture(0,null);
        }
    }
}
