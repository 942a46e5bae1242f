/*
 * Moves a cloth of points by Verlet integration inside a locked vertex buffer, then pulls
 * constrained pairs toward their rest lengths. Each ConstrainedPoint holds constraints that name
 * another point's index and a rest length. ConstraintSystem keeps each point's previous position,
 * so velocity is current minus old. Point i is vertex i, so the buffer's vertex count must not
 * exceed the point count.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace XnfoLauncher.Scene {
	public class Constraint {
		public int _vertex_index = 0;
		public float _size_constraint = 0;

		public Constraint() {
		}

		public Constraint( int vertex_index, float size_constraint ) {
			_vertex_index = vertex_index;
			_size_constraint = size_constraint;
		}
	}

/// <summary>
/// 입자 사이의 거리와 연결 정보(Constraint) 저장용
/// </summary>
	public class ConstrainedPoint {
		public int _vertex_index = 0;
		public int _num_constraint = 0;
		/// <summary>
		/// Scales gravity for this point; left at 0, the point gets no gravity.
		/// </summary>
		public float _gravity_factor = 0;
		/// <summary>
		/// Pinned points: Update neither integrates nor corrects them.
		/// </summary>
		public bool _linked = false;
		public bool _moved = false;
		public Constraint[] _constraint = null;
		
		public ConstrainedPoint( int vertex_index, int num_constraint ) {
			_vertex_index = vertex_index;
			_num_constraint = num_constraint;
			_constraint = new Constraint[num_constraint];
			for( int i = 0; i < _num_constraint; i++ )
				_constraint[i] = new Constraint();
		}

		public void SetConstraint( int index, int vertex_index, float size_constraint ) {
			_constraint[index]._size_constraint = size_constraint;
			_constraint[index]._vertex_index = vertex_index;			
		}
	}

	/// <summary>
	/// Cloth of constrained points moved by Verlet integration; linked points never move.
	/// </summary>
	public class ConstraintSystem {
		public const float _gravity = 0.02f;
		public ConstrainedPoint[] _constrained_point = null;
		public CustomVertex.PositionNormalTextured[] _old_pos = null;

		public ConstraintSystem( int num_point, int num_constraint ) {
			_constrained_point = new ConstrainedPoint[num_point];
			_old_pos = new CustomVertex.PositionNormalTextured[num_point];
			for( int i = 0; i < num_point; i++ )
				_constrained_point[i] = new ConstrainedPoint( i, num_constraint );
		}

		public void Update( VertexBuffer vb ) {
			CustomVertex.PositionNormalTextured[] pos = ( CustomVertex.PositionNormalTextured[] )vb.Lock( 0, LockFlags.None );
			for( int i = 0; i < pos.Length; i++ ) {
				if( _constrained_point[i]._linked )
					continue;
				Vector3 current = new Vector3( pos[i].X, pos[i].Y, pos[i].Z );
				Vector3 old = new Vector3( _old_pos[i].X, _old_pos[i].Y, _old_pos[i].Z );
				// Saved before the overwrite below so that the next Update can derive velocity.
				_old_pos[i].SetPosition( current );
				// E.g. y 5, old y 5.1, factor 1: 5 - 0.1 - 0.02 = 4.88.
				pos[i].SetPosition( current + ( current - old ) + new Vector3( 0, -_gravity * _constrained_point[i]._gravity_factor, 0 ) );
			}
			// One pass in order, so later constraints see positions already moved by earlier ones.
			for( int i = 0; i < pos.Length; i++ ) {
				ConstrainedPoint point = _constrained_point[i];
				for( int k = 0; k < point._num_constraint; k++ ) {
					int j = point._constraint[k]._vertex_index;
					ConstrainedPoint other = _constrained_point[j];
					if( point._linked && other._linked )
						continue;
					Vector3 a = new Vector3( pos[i].X, pos[i].Y, pos[i].Z );
					Vector3 b = new Vector3( pos[j].X, pos[j].Y, pos[j].Z );
					float length = ( b - a ).Length();
					if( length == 0 )
						continue;
					// The gap to the rest length is shared by the points that may move.
					Vector3 correction = ( b - a ) * ( ( length - point._constraint[k]._size_constraint ) / length );
					// A pinned end takes nothing, so the free end moves the whole gap.
					if( point._linked )
						pos[j].SetPosition( b - correction );
					else if( other._linked )
						pos[i].SetPosition( a + correction );
					else {
						// E.g. a at 0, b at 3, rest 2: the correction is 1, so a goes to 0.5 and b
						// to 2.5.
						pos[i].SetPosition( a + correction * 0.5f );
						pos[j].SetPosition( b - correction * 0.5f );
					}
				}
			}
			vb.Unlock();
		}
	}
}
