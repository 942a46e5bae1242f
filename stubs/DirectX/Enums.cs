// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D): the enumerations that the launcher
// names. Not the real library; the values are this stand-in's own.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware }
	[Flags] public enum CreateFlags { MixedVertexProcessing = 1 }
	public enum SwapEffect { Discard }
	public enum DepthFormat { D24S8 }
	public enum MultiSampleType { None, NonMaskable }
	public enum Format { A8R8G8B8 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }
	[Flags] public enum Usage { None = 0, RenderTarget = 1, WriteOnly = 2, Dynamic = 4 }
	public enum Pool { Default, Managed }
	[Flags] public enum LockFlags { None = 0 }
	/// <summary>
	/// Not Direct3D's FVF bits: there Position is 0x002, not 1.
	/// </summary>
	[Flags] public enum VertexFormats { Position = 1, Transformed = 2, Normal = 4, Diffuse = 8, Texture1 = 16 }
	public enum PrimitiveType { PointList, LineList, TriangleList, TriangleStrip, TriangleFan }
	[Flags] public enum DrawTextFormat { Center = 1, VerticalCenter = 2 }
	public enum LightType { Point, Directional }
	public enum TextureFilter { Linear }
	public enum TextureAddress { Clamp }
	public enum TextureOperation { Disable, SelectArg1, Modulate }
	public enum TextureArgument { Texture }
	public enum Blend { One, SourceAlpha, InvSourceAlpha }
	public enum Cull { None, CounterClockwise }
	public enum FillMode { Solid }
	public enum FogMode { Exp }
	public enum DeclarationType { Float2, Float3, Unused }
	public enum DeclarationMethod { Default }
	public enum DeclarationUsage { Position, TextureCoordinate }
	[Flags] public enum ShaderFlags { None = 0 }
}
