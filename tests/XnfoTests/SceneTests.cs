/*
 * Checks two scene pieces against hand-worked numbers. The cloth test sets positions and
 * constraints directly on a ConstraintSystem, steps it with Update on a vertex buffer and reads
 * the locked array for lengths and motion. The mesh test writes a binary stream by hand, loads it
 * through a memory-backed importer into a mesh subclass and checks the per-vertex normals.
 */
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using XnfoLauncher;
using XnfoLauncher.Scene;
using Xunit;

namespace XnfoTests
{
	public class SceneTests
	{
		class StreamImporter : Importer
		{
			/// <summary>
			/// Points the inherited fs and br at an in-memory stream over the bytes, so loading
			/// reads the test data and needs no file.
			/// </summary>
			public StreamImporter( byte[] data )
			{
				fs = new MemoryStream( data );
				br = new BinaryReader( fs );
			}
		}

		class OpenMesh : D3DMesh
		{
			/// <summary>
			/// Exposes the inherited normals so the test can read what loading computed.
			/// </summary>
			public Vector3[] Normals { get { return _normals; } }
		}

		static float Distance( CustomVertex.PositionNormalTextured a, CustomVertex.PositionNormalTextured b )
		{
			return ( new Vector3( a.X, a.Y, a.Z ) - new Vector3( b.X, b.Y, b.Z ) ).Length();
		}

		[Fact]
		public void Cloth_KeepsLinkedPointsAndRestLengths()
		{
			// 0 is linked and holds 1 at 1 unit; 2 and 3 are free and held 1 unit apart.
			ConstraintSystem cloth = new ConstraintSystem( 4, 1 );
			VertexBuffer vb = new VertexBuffer( typeof( CustomVertex.PositionNormalTextured ), 4, null, Usage.None, CustomVertex.PositionNormalTextured.Format, Pool.Default );
			CustomVertex.PositionNormalTextured[] pos = (CustomVertex.PositionNormalTextured[])vb.Lock( 0, LockFlags.None );
			pos[ 1 ].SetPosition( new Vector3( 1, 0, 0 ) );
			pos[ 2 ].SetPosition( new Vector3( 0, 5, 0 ) );
			pos[ 3 ].SetPosition( new Vector3( 0, 5, 3 ) );
			pos.CopyTo( cloth._old_pos, 0 );
			cloth._constrained_point[ 0 ]._linked = true;
			cloth._constrained_point[ 0 ].SetConstraint( 0, 1, 1.0f );
			cloth._constrained_point[ 1 ]._gravity_factor = 1.0f;
			cloth._constrained_point[ 1 ]._num_constraint = 0;
			cloth._constrained_point[ 2 ].SetConstraint( 0, 3, 1.0f );
			cloth._constrained_point[ 3 ]._num_constraint = 0;

			cloth.Update( vb );
			// Points 2 and 3 start 3 apart on Z and are pulled to length 1 by moving both equally,
			// so their Z sum stays 3.
			Assert.Equal( 3.0f, pos[ 2 ].Z + pos[ 3 ].Z, 4 );
			for ( int i = 0; i < 30; i++ )
			{
				Assert.Equal( 1.0f, Distance( pos[ 0 ], pos[ 1 ] ), 4 );
				Assert.Equal( 1.0f, Distance( pos[ 2 ], pos[ 3 ] ), 4 );
				cloth.Update( vb );
			}
			Assert.Equal( new Vector3(), new Vector3( pos[ 0 ].X, pos[ 0 ].Y, pos[ 0 ].Z ) );
			Assert.True( pos[ 1 ].Y < -0.1f );
			Assert.Equal( 5.0f, pos[ 2 ].Y, 4 );
		}

		[Fact]
		public void Mesh_NormalsSumTheFacesOfEachVertex()
		{
			MemoryStream data = new MemoryStream();
			BinaryWriter w = new BinaryWriter( data );
			foreach ( float f in new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0 } ) w.Write( f );
			w.Write( 4 ); w.Write( 2 ); w.Write( 0 );
			foreach ( float f in new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 2 } ) w.Write( f );
			// Triangle 0,3,1 has edges (0,0,2) and (1,0,0), whose cross product is (0,2,0).
			// Vertices 0 and 1 lie in both faces, so their normals sum to (0,2,1) before
			// normalising.
			foreach ( uint i in new uint[] { 0, 1, 2, 0, 3, 1 } ) w.Write( i );
			w.Write( 0 ); w.Write( 0 );
			OpenMesh mesh = new OpenMesh();

			mesh.LoadMesh( new StreamImporter( data.ToArray() ) );

			// Face 0 has normal (0,0,1), face 1, twice as large, (0,2,0).
			Assert.Equal( new Vector3( 0, 2, 1 ) * ( 1 / (float)System.Math.Sqrt( 5 ) ), mesh.Normals[ 0 ] );
			Assert.Equal( mesh.Normals[ 0 ], mesh.Normals[ 1 ] );
			Assert.Equal( new Vector3( 0, 0, 1 ), mesh.Normals[ 2 ] );
			Assert.Equal( new Vector3( 0, 1, 0 ), mesh.Normals[ 3 ] );
		}
	}
}
