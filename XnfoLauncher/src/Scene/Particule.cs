/*
 * Runs a small point-particle fountain. Each particle starts at the origin with a random colour,
 * direction and lifetime. Update moves each particle by its direction and restarts it when its
 * lifetime reaches zero. It then copies positions and colours into a vertex buffer with one vertex
 * per particle and draws them as a point list.
 */
using System;
using XnfoLauncher;
using XnfoLauncher.Scene;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Drawing;
using System.Windows.Forms;

namespace XnfoLauncher.Scene
{
	public class Particule
	{
	    public System.Drawing.Color _color;
		public Microsoft.DirectX.Vector3 _pos;
		public Microsoft.DirectX.Vector3 _dir;
		public int _lifetime;
		public Particule(){}
	}
	public class EffectParticule
	{
	    VertexBuffer _vb_particule;
		int _num_particule;
		Particule[] _particules;
		System.Random rnd = new System.Random();
		/// <summary>
		/// If the buffer cannot be created the error is shown and _particules stays null, so Update
		/// draws nothing.
		/// </summary>
		public EffectParticule(Device device,int num_particule)
		{
			try
			{
				_vb_particule = new VertexBuffer(typeof(CustomVertex.PositionColored),
					             num_particule,
								 device,Usage.None,CustomVertex.PositionColored.Format,Pool.Default);
				_num_particule = num_particule;
				_particules = new Particule[_num_particule];
				for(int i=0;i<_num_particule;i++) 
					InitParticule(i);
			}
			catch(System.Exception exp)
			{
				MessageBox.Show(exp.Message,"Error in EffectParticule::EffectParticule");
				return ;
			}
		}
		/// <summary>
		/// (Re)starts particle i at the origin with a random direction, colour and lifetime.
		/// </summary>
		public void InitParticule(int i)
		{
			Particule p = new Particule();
			p._pos = new Microsoft.DirectX.Vector3(0.0f,0.0f,0.0f);
			// x and z fall in [-0.05, 0.05) and y in [0, 0.1), so particles rise while they spread
			// sideways.
			p._dir = new Microsoft.DirectX.Vector3((float)rnd.NextDouble()-0.5f,(float)rnd.NextDouble(),(float)rnd.NextDouble()-0.5f) * 0.1f;
			p._color = System.Drawing.Color.FromArgb(rnd.Next(256),rnd.Next(256),rnd.Next(256));
			// Next's upper bound is exclusive, so lifetimes run from 50 to 199.
			p._lifetime = rnd.Next(50,200);
			_particules[i] = p;
		}
		public void Update(Device device)
		{
			if (_particules == null)
				return;
			CustomVertex.PositionColored[] verts;
			verts = (CustomVertex.PositionColored[]) _vb_particule.Lock(0,LockFlags.None);
			for(int i=0;i<_num_particule;i++)
			{
				// The particle moves before its lifetime drops. One that expires is reinitialised
				// before it is written, so on that frame it is drawn back at the origin.
				_particules[i]._pos += _particules[i]._dir;
				_particules[i]._lifetime --;
				if(_particules[i]._lifetime == 0)
					InitParticule(i);
				verts[i].SetPosition(_particules[i]._pos);
				verts[i].Color = _particules[i]._color.ToArgb();
			}
			_vb_particule.Unlock();
			device.Transform.World = Matrix.Identity;
			device.SetStreamSource(0,_vb_particule,0,DXHelp.GetTypeSize(typeof(CustomVertex.PositionColored)));
			device.VertexFormat = CustomVertex.PositionColored.Format;
			// Draws one point per particle.
			device.DrawPrimitives(PrimitiveType.PointList , 0 , _num_particule);
		}
	}
}
