/*
 * Holds a camera's eye position, look-at point and angle as directly mutable public fields.
 */
using Microsoft.DirectX;

namespace XnfoLauncher.Scene {
	public class Camera {
		public Vector3 _eye = new Vector3();
		public Vector3 _at = new Vector3();
		public float _angle;

		public Camera() {
		}

		public Camera( Vector3 eye, Vector3 at, float angle ) {
			_eye = eye;
			_at = at;
			_angle = angle;
		}
	}
}
