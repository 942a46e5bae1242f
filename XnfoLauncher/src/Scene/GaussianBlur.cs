/*
 * Builds the tap table for the glow blur. SetFlareLook picks a preset by type and sets the target
 * size. CreateGaussianBlur turns the preset into per-tap offsets and weights, padded to a multiple
 * of four because the glow draws four taps at a time. A type outside 0-6 leaves _gaussian_size 0,
 * so no taps are made and the blur draws nothing.
 */
using System;
using XnfoLauncher;
namespace XnfoLauncher.Scene
{
	public class FilterElement
	{
		public float du;
		public float dv;
		public float coeff;
		public FilterElement()
		{
		}
	}
	public class GaussianProperty
	{
		public float radius_scale;
		public float amplitude;
		public GaussianProperty(){}
	}
	public class GaussianBlur
	{
		public FilterElement[] _elements;
		public GaussianProperty[] _property;
		public float _color_attenuation;
		public int _gaussian_pass;
		public int _gaussian_size;
		public int _type;
		public int _texture_size;
		public int _real_size;
		/// <summary>
		/// Tap n has offset du = n - curve_amplitude. Its weight is the sum over the passes of
		/// amplitude*exp(-radius_scale*(du/curve_amplitude)^2). Example, type 1 (17 taps): du runs
		/// from -8 to 8; the centre weight is 0.06+0.15=0.21, and an edge weight is 0.06e^-0.25 +
		/// 0.15e^-3, about 0.054.
		/// </summary>
		protected void CreateGaussianBlur()
		{
			float curve_amplitude = (_gaussian_size - 1.0f) / 2.0f;
			// 17 taps give 17%4=1, so pad=(4-1)%4=3 and _real_size is 20. A size already divisible
			// by four gets no padding.
			int pad = _gaussian_size % 4;
			pad = (4 - pad) % 4;
			_real_size = _gaussian_size + pad;
			_elements = new FilterElement[_real_size];
			for(int k=0;k<_real_size;k++)
				_elements[k] = new FilterElement();
			for(int n=0;n<_gaussian_size;n++)
			{
				_elements[n].du = n - curve_amplitude;
				_elements[n].dv = 0.0f;
				float valU = _elements[n].du * _elements[n].du / (curve_amplitude * curve_amplitude);
				_elements[n].coeff = 0.0f;
				for(int k=0;k<_gaussian_pass;k++)
				{
					float tv;
					tv = valU * _property[k].radius_scale;
					tv = (float) (1.0f / Math.Exp(tv));
					_elements[n].coeff += tv * _property[k].amplitude;
				}
			}
			// Padding taps weigh zero, so they add nothing to the sum.
			for(int n=0;n<pad;n++)
			{
				_elements[_gaussian_size + n].coeff = 0;
				_elements[_gaussian_size + n].du = 0;
				_elements[_gaussian_size + n].dv = 0;
			}
		}
		/// <summary>
		/// Presets with _gaussian_pass 1 fill only _property[0]. CreateGaussianBlur reads only as
		/// many properties as there are passes.
		/// </summary>
		public void SetFlareLook(int type)
		{
			// Default target size; types 0 and 1 lower it to 128.
			_texture_size = 256;
			_type = type;
			_property = new GaussianProperty[2];
			_property[0] = new GaussianProperty();
		   _property[1] = new GaussianProperty();
			switch(type)
			{
				case 0:
					_texture_size = 128;
					_gaussian_pass = 2;
					_property[0].radius_scale = 0.18f;
					_property[0].amplitude = 0.06f;
					_property[1].radius_scale = 4.5f;
					_property[1].amplitude = 0.11f;
					_gaussian_size = 27;
					_color_attenuation = 0.9f;
					break;
				case 1:
					_texture_size = 128;
					_gaussian_pass = 2;
					_property[0].radius_scale = 0.25f;
					_property[0].amplitude = 0.06f;
					_property[1].radius_scale = 3.0f;
					_property[1].amplitude = 0.15f;
					_gaussian_size = 17;
					_color_attenuation = 1.6f;
					break;
				case 2:
					_gaussian_pass = 1;
					_property[0].radius_scale = 0.5f;
					_property[0].amplitude = 0.55f;
					_gaussian_size = 28;
					_color_attenuation = 0.379f;
					break;
				case 3:
					_gaussian_pass = 2;
					_property[0].radius_scale = 0.18f;
					_property[0].amplitude = 0.24f;
					_property[1].radius_scale = 4.5f;
					_property[1].amplitude = 0.41f;
					_gaussian_size = 44;
					_color_attenuation = 0.2f;
					break;
				case 4:
					_gaussian_pass = 1;
					_property[0].radius_scale = 0.2f;
					_property[0].amplitude = 0.3f;
					_gaussian_size = 22;
					_color_attenuation = 0.33f;
					break;
				case 5:
					_gaussian_pass = 2;
					_property[0].radius_scale = 0.11f;
					_property[0].amplitude = 0.1f;
					_property[1].radius_scale = 4.5f;
					_property[1].amplitude = 0.11f;
					_gaussian_size = 21;
					_color_attenuation = 0.9f;
					break;
				case 6:
					_gaussian_pass = 1;
					_property[0].radius_scale = 0.09f;
					_property[0].amplitude = 0.3f;
					_gaussian_size = 28;
					_color_attenuation = 0.9f;
					break;
			}
			CreateGaussianBlur();
		}
		public GaussianBlur(){}
	}
}
