/*
 * Holds one light's values and writes them into a numbered light slot of a Direct3D device.
 * SetLight makes that slot directional and aims it along the translation row of _matrix.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft;
using Microsoft.DirectX.Direct3D;
using XnfoLauncher;
namespace XnfoLauncher.Scene
{
	/// <summary>
	/// Summary description for Light.
	/// </summary>
	public class D3DLight
	{
		public Color _ambient;
		public float _range_begin;
		public float _range_end;
		public string _name;
		public Matrix _matrix;
		public D3DLight()
		{
		}
		/// <summary>
		/// Range uses _range_end, and _range_begin is not read here. Commit pushes the settings
		/// before the slot is enabled.
		/// </summary>
		public void SetLight(Device device,int n)
		{
			device.Lights[n].Type = LightType.Directional;
			device.Lights[n].Diffuse = _ambient;
			device.Lights[n].Specular = Color.White;
			device.Lights[n].Range = _range_end;
			// The position is the matrix translation, and its normalized form becomes the
			// direction: from the origin toward that point.
			Vector3 pos = new Vector3( _matrix.M41 , _matrix.M42 , _matrix.M43);
			device.Lights[n].Attenuation0 = 1.0f;
			device.Lights[n].Position = pos;
			device.Lights[n].Direction = Vector3.Normalize(pos);
			device.Lights[n].Commit();
			device.Lights[n].Enabled = true;
		}
	}
}
