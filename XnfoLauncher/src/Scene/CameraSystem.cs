/*
 * Eases a working camera toward a target camera picked from a list, then writes the resulting view
 * and projection to the Direct3D device on each SetCamera call. The constructor adds one camera
 * and calls ChangeCamera, so a target exists before any SetCamera. ChangeCamera steps through the
 * list in insertion order and wraps back to the first.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace XnfoLauncher.Scene {
	public class CameraSystem {
		protected ArrayList _cameras = new ArrayList();
		protected Camera _cam = new Camera();
		protected Camera _target = null;
		protected Random _rand = new Random();
		protected int _offset = -1;
		protected float _angle = 0;

		public CameraSystem() {
			AddCamera( new Camera( new Vector3( 20, 0, 0 ), 
				new Vector3( 0, 0, 0 ), 0 ) );
			ChangeCamera();
		}
		
		/// <summary>
		/// 카메라 추가
		/// </summary>
		public void AddCamera( Camera cam ) {
			_cameras.Add( cam );
		}

		public void ChangeCamera() {
			_offset++;
			if( _offset >= _cameras.Count ) {
				_offset = 0;
			}

			_target = ( Camera )_cameras[_offset];
		}

		/// <summary>
		/// 카메라 설정. 연출(상하좌우흔들림 등)을 추가할 수 있다.
		/// </summary>		
		public void SetCamera( Device dev ) {
			Vector3 tmp = new Vector3();
			// A small wobble is added to the eye only, and _angle grows by 0.01 per call.
			tmp.X = ( float )( Math.Cos( _angle ) * 2 * Math.Sin( 1 - _angle ) );
			tmp.Z = ( float )( Math.Sin( _angle ) * 2 * Math.Cos( Math.PI - _angle ) );
			_angle += 0.01f;

			// Each call moves 10% of the remaining gap, e.g. from 0 toward 20 the eye goes 2, 3.8,
			// 5.42.
			_cam._eye = _cam._eye * 0.9f + _target._eye * ( 1 - 0.9f );
			_cam._at = _cam._at * 0.9f + _target._at * ( 1 - 0.9f );

			Matrix viewMatrix = Matrix.LookAtLH(_cam._eye + tmp,  _cam._at, new Vector3( 0, 1, 0 ) );
			dev.Transform.View = viewMatrix;

			Matrix projMatrix = Matrix.PerspectiveFovLH(
				(float)Math.PI / 3,    // 시야각 : 60'
				1.0f,                  // aspect ratio : 1
				1.0f,                  // near plane
				1000.0f                // far plane
				);
			dev.Transform.Projection = projMatrix;
		}
	}
}
