/*
 * Reads a scene file through an Importer and draws it. Load checks the signature and reads the
 * material names. It then reads chunks until the end chunk, building lights and meshes, with each
 * mesh's GPU buffers made on the given device. Display needs a successful Load, since the lists
 * are created there.
 */
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D; 
using Device=Microsoft.DirectX.Direct3D.Device;


namespace XnfoLauncher.Scene
{
	public class Scene
	{
		public ArrayList	_materials;
		public ArrayList	_meshs;
		public ArrayList	_lights;
		public Color		_ambient;

		/// <summary>
		/// Chunk ids as read from the file, numbered in declaration order from 0.
		/// </summary>
		public enum e_scene_chunk
		{
			e_mesh,	
			e_tag,	
			e_spline,
			e_light,
			e_eof
		};

		public Scene()
		{
		}

		public void DisplayEdge(Device device)
		{
			for (int i=0; i<_meshs.Count; i++)
			{
				D3DMesh mesh = (D3DMesh)_meshs[i];
				mesh.DisplayEdge(device);
			}
		}

		public void Display(Device device)
		{
			for (int i=0; i<_lights.Count; i++)
			{
				D3DLight light = (D3DLight)_lights[i];
				light.SetLight(device, i);
			}

			for (int i=0; i<_meshs.Count; i++)
			{
				D3DMesh mesh = (D3DMesh)_meshs[i];
				mesh.Display(device);
			}
		}

		/// <summary>
		/// Returns 1 to keep reading, 2 when the end chunk was read and 0 for an unknown id. Every
		/// chunk starts with its id and a name; tag and spline chunks carry nothing more that is
		/// read here.
		/// </summary>
		public int LoadChunks (Device device, Importer imp)
		{
			int chunk_id = imp.read_int();
			string name = imp.read_string();
		
			switch (chunk_id)
			{
				case (int)e_scene_chunk.e_tag:
					break;

				case (int)e_scene_chunk.e_mesh:
				{
					D3DMesh	mesh = new D3DMesh();
					mesh.LoadMesh(imp);
					mesh._name=name;
					mesh.CreateD3DBuffer(device);
					_meshs.Add(mesh);
					break;
				}

				case (int)e_scene_chunk.e_spline:
					break;

				case (int)e_scene_chunk.e_light:
				{
					D3DLight light		 = new D3DLight();
					light._matrix		 = imp.read_matrix();
					// Colour parts are read as floats and scaled to bytes, so 0.5 becomes 127.
					int r = (byte)(imp.read_float() * 255.0f);
					int g = (byte)(imp.read_float() * 255.0f);
					int b = (byte)(imp.read_float() * 255.0f);
					light._range_begin	 = imp.read_float();
					light._range_end	 =	imp.read_float();
					light._ambient = Color.FromArgb(r,g,b);
					_lights.Add(light);
					break;
				}

				case (int)e_scene_chunk.e_eof:
				{
					float bright = imp.read_float();

					// The ambient colour is optional: the float already read is its red part only
					// when more data follows.
					if (imp.eof()==false)
					{
						int r = (byte)(bright * 255.0f);
						int g = (byte)(imp.read_float() * 255.0f);
						int b = (byte)(imp.read_float() * 255.0f);
					
						this._ambient = Color.FromArgb(r,g,b);
					}
					return 2;
				}

				default:
					return 0;
			}

			return 1;
		}

		public bool Load(Device device, string file)
		{
			Importer imp=new Importer();
		
			if (imp.Open(file)==false)
				return false;
	
			if (imp.read_string() != "SFscene100>")	// checking file signature
				return false;
		
			this._materials = new ArrayList();
			this._meshs = new ArrayList();
			this._lights = new ArrayList();

			int mat;

			mat=imp.read_int();			// reading number the number of material names
		
			_materials.Capacity = mat;
			int i;
			for (i=0; i<_materials.Capacity; i++)   // read the material names
			{
				_materials.Add(imp.read_string());
			}

			int chunk_id;
			while ((chunk_id=LoadChunks(device, imp))==1);	//load all the chunks in the file
			if (chunk_id==2)
				return true;
			return false;
		}
	}
}
