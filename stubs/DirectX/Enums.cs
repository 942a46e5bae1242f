// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D): the enumerations that the launcher
// names. Not the real library; the values are this stand-in's own.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware, Reference, Software }
	[Flags] public enum CreateFlags { SoftwareVertexProcessing = 1, HardwareVertexProcessing = 2, MixedVertexProcessing = 4 }
	public enum SwapEffect { Discard, Flip, Copy }
	public enum DepthFormat { Unknown, D16, D24S8 }
	public enum MultiSampleType { None, NonMaskable }
	public enum Format { Unknown, A8R8G8B8, X8R8G8B8 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }
	[Flags] public enum Usage { None = 0, RenderTarget = 1, DepthStencil = 2, WriteOnly = 8, Dynamic = 0x200 }
	public enum Pool { Default, Managed, SystemMemory }
	[Flags] public enum LockFlags { None = 0, ReadOnly = 0x10, Discard = 0x2000 }
	[Flags] public enum VertexFormats { None = 0, Position = 2, Transformed = 4, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100 }
	public enum PrimitiveType { PointList = 1, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }
	[Flags] public enum DrawTextFormat { None = 0, Center = 1, Right = 2, VerticalCenter = 4, Bottom = 8 }
	public enum LightType { Point = 1, Spot, Directional }
	public enum TextureFilter { None, Point, Linear }
	public enum TextureAddress { Wrap = 1, Mirror, Clamp }
	public enum TextureOperation { Disable = 1, SelectArg1, SelectArg2, Modulate }
	public enum TextureArgument { Diffuse, Current, Texture }
	public enum Blend { Zero = 1, One, SourceColor, InvSourceColor, SourceAlpha, InvSourceAlpha }
	public enum Cull { None = 1, Clockwise, CounterClockwise }
	public enum FillMode { Point = 1, WireFrame, Solid }
	public enum FogMode { None, Exp, Exp2, Linear }
	public enum DeclarationType { Float1, Float2, Float3, Float4, Color, Unused = 17 }
	public enum DeclarationMethod { Default }
	public enum DeclarationUsage { Position, BlendWeight, BlendIndices, Normal, PointSize, TextureCoordinate }
	[Flags] public enum ShaderFlags { None = 0 }
}
