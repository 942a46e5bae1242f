// Stand-in for Managed DirectX (Microsoft.DirectX): the vector and matrix types that the launcher
// calls, computed for real, and the library's base exception. Not the real library.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX
{
	public class DirectXException : Exception
	{
		public DirectXException() {}
		public DirectXException( string message ) : base( message ) {}
		public DirectXException( string message, Exception inner ) : base( message, inner ) {}
	}

	public class DXHelp
	{
		public static int GetTypeSize( Type type ) { return Marshal.SizeOf( type ); }
	}

	public struct Vector2
	{
		public float X, Y;

		public Vector2( float x, float y ) { X = x; Y = y; }
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3( float x, float y, float z ) { X = x; Y = y; Z = z; }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.X + b.X, a.Y + b.Y, a.Z + b.Z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.X - b.X, a.Y - b.Y, a.Z - b.Z ); }
		public static Vector3 operator *( Vector3 a, float s ) { return new Vector3( a.X * s, a.Y * s, a.Z * s ); }

		public float Length() { return (float)Math.Sqrt( Dot( this, this ) ); }

		public static float Dot( Vector3 a, Vector3 b ) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

		public static Vector3 Cross( Vector3 a, Vector3 b )
		{
			return new Vector3( a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X );
		}

		// A zero vector stays zero.
		public static Vector3 Normalize( Vector3 v )
		{
			float length = v.Length();
			return length == 0 ? new Vector3() : v * ( 1.0f / length );
		}

		public void Normalize() { this = Normalize( this ); }
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4( float x, float y, float z, float w ) { X = x; Y = y; Z = z; W = w; }
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = m.M22 = m.M33 = m.M44 = 1;
				return m;
			}
		}

		// Left-handed view matrix: the camera at eye looks at target.
		public static Matrix LookAtLH( Vector3 eye, Vector3 target, Vector3 up )
		{
			Vector3 z = Vector3.Normalize( target - eye );
			Vector3 x = Vector3.Normalize( Vector3.Cross( up, z ) );
			Vector3 y = Vector3.Cross( z, x );
			Matrix m = Identity;
			m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
			m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
			m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
			m.M41 = -Vector3.Dot( x, eye );
			m.M42 = -Vector3.Dot( y, eye );
			m.M43 = -Vector3.Dot( z, eye );
			return m;
		}

		// Left-handed perspective projection from a vertical field of view.
		public static Matrix PerspectiveFovLH( float fov, float aspect, float near, float far )
		{
			float y_scale = (float)( 1.0 / Math.Tan( fov / 2 ) );
			Matrix m = new Matrix();
			m.M11 = y_scale / aspect;
			m.M22 = y_scale;
			m.M33 = far / ( far - near );
			m.M34 = 1;
			m.M43 = -near * far / ( far - near );
			return m;
		}
	}
}
