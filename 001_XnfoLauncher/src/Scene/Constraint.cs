using Microsoft.DirectX;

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
		public float _gravity_factor = 0;
		public bool _linked = false;
		public bool _moved = false;
		public Constraint[] _constraint = null;
		
		public ConstrainedPoint( int vertex_index, int num_constraint ) {
			_vertex_index = vertex_index;
			_num_constraint = num_constraint;
			// Every slot is filled with a default Constraint, so SetConstraint can assign fields
			// without null checks.
			_constraint = new Constraint[num_constraint];
			for( int i = 0; i < _num_constraint; i++ )
				_constraint[i] = new Constraint();
		}

		/// <summary>
		/// Index must be below num_constraint or the array access throws.
		/// </summary>
		public void SetConstraint( int index, int vertex_index, float size_constraint ) {
			_constraint[index]._size_constraint = size_constraint;
			_constraint[index]._vertex_index = vertex_index;			
		}
	}
}
