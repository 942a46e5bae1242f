/*
 * Runs the 3D presentation window. It builds a Direct3D device and a scene with glow, flag,
 * cameras, fonts and a fade overlay; each Render call then draws the scene plus a text layer
 * chosen by the current display mode. Key presses change that mode, step through prods via
 * ProdSystem and run the current prod. Main calls Init and then Setup before rendering, and Render
 * needs both. After a lost device, Render waits until the device can be reset, then releases
 * default-pool resources, resets and rebuilds the scene.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xnfo.Model;
using XnfoLauncher.Scene;

namespace XnfoLauncher
{
public class Viewer : System.Windows.Forms.Form
{
    /// <summary>
    /// Chooses the text layer that Render draws over the 3D scene.
    /// </summary>
    private enum DisplayMode
    {
	ShowTitle,
	ShowProd,
	ShowList,
	ShowResults,
    }
    
    private Device _device = null;
    
    /// <summary>
    /// Back-buffer size and overlay area in pixels, fixed in the constructor; it also sets the
    /// window's client size.
    /// </summary>
    public Rectangle _backrect;
    
    public bool _fullscreen;
    
    protected Microsoft.DirectX.Direct3D.PresentParameters presentParams;
    private CameraSystem _camsys = null;
    private ProdSystem _prodsys = null;
    /// <summary>
    /// Set when Present reports a lost device; later Render calls poll the device until it can be
    /// reset.
    /// </summary>
    private bool _device_lost = false;
    private DisplayMode _mode;
    private bool _show_screenshots = false;
    /// <summary>
    /// Results level passed to GetEntries; the '+' and '-' keys keep it between 0 and
    /// ProdSystem.MaxLevels.
    /// </summary>
    private int _level = 0;
    /// <summary>
    /// Direction of the fade: positive darkens toward black, negative clears. It starts at 0, which
    /// means no fade.
    /// </summary>
    private float fade_speed;
    /// <summary>
    /// Opacity of the black overlay. DrawFade moves it by speed*dt each frame, and Rect2d clamps it
    /// to 0..1 when drawing.
    /// </summary>
    private float fade_factor;
    protected Rect2d _rect2d;
    protected System.Drawing.Font _font;
    protected Microsoft.DirectX.Direct3D.Font _d3dfont;
    protected System.Drawing.Font _font_title;
    protected Microsoft.DirectX.Direct3D.Font _d3dfont_title;
    protected  Scene.Scene _scene;
    protected EffectGlow _glow;
    protected EffectFlag _flag;
    
    /// <summary>
    /// False while the window is minimized or hidden, or while a prod is running; Render does
    /// nothing while it is false.
    /// </summary>
    private bool	_active;

    /// <summary>
    /// 800x600 in a window, the primary screen in full screen.
    /// </summary>
    public Viewer(bool fullscreen)
    {
	_fullscreen = fullscreen;
	if (_fullscreen)
	    _backrect = Screen.PrimaryScreen.Bounds;
	else
	    _backrect = new Rectangle(0, 0, 800, 600);
	presentParams = new PresentParameters();
	InitializeComponent();
	this.Closing += new CancelEventHandler(this.Viewer_Closing);
    }

    // Create a device, set up the presentation parameters,
    // and clear the display
    public bool InitializeGraphics()
    {
	// The device is always windowed: full screen is a maximized window the size of the primary
	// screen, not an exclusive-mode device.
	try
	{
	    // Setup presentation parameters
	    presentParams.Windowed = true;
	    presentParams.DeviceWindow = this;
	    presentParams.BackBufferWidth = _backrect.Width;
	    presentParams.BackBufferHeight = _backrect.Height;
	    presentParams.SwapEffect = SwapEffect.Discard;
	    presentParams.EnableAutoDepthStencil = true;
	    presentParams.AutoDepthStencilFormat = DepthFormat.D24S8;
	    presentParams.MultiSample = MultiSampleType.NonMaskable;
	    presentParams.MultiSampleQuality = 0;
	    presentParams.BackBufferCount = 1;
	    presentParams.BackBufferFormat = Format.A8R8G8B8;
	    
	    // Create the device (finally!)
	    _device = new Device(0,Microsoft.DirectX.Direct3D.DeviceType.Hardware,
				 this,
				 CreateFlags.MixedVertexProcessing,
				 new PresentParameters[] {presentParams});
	    _device.DeviceResizing += new CancelEventHandler(this.OnDeviceResizing);

	}
	catch (DirectXException e)
	{
	    // Failures are rethrown wrapped, so the DirectXException handler in Main reports them.
	    throw new DirectXException("Viewer::InitializeGraphics Failed",e);
	}

	return true;
    }

    public static void InitLight(Light light, float x, float y, float z)
    {
	light.Type = LightType.Point;
	light.Diffuse = Color.Black;
	light.Specular = Color.White;
	light.Position = new Vector3(x,y,z);
	// A point light shines in all directions and does not use this direction. With a black diffuse
	// and a white specular, the light adds only highlights.
	light.Direction = Vector3.Normalize(light.Position);
	light.Attenuation0 = 1.0f;
	light.Range = 100.0f;
	light.Commit();
	light.Enabled = true;
    }
    
    // Render the scene
    public void Render()
    {
	// If the device isn't initialized, just return
	if( _device == null || ! _active )
	    return;
	
	if (_device_lost)
	{
	    try
	    {
		_device.TestCooperativeLevel();
	    }
	    catch (DeviceLostException)
	    {
		// Can't do anything with a lost device,
		// so just return
		return;
	    }
	    catch ( DeviceNotResetException )
	    {
		// Can now reset the device, so release what lives in the default pool, reset it and
		// restore the device state as required.
		_glow.Destroy();
		_flag.Destroy();
		_rect2d.Dispose();
		_d3dfont.Dispose();
		_d3dfont_title.Dispose();
		// Reset reuses the device's current presentation parameters. InitScene then rebuilds
		// everything, including the scene and cameras, not only what was released.
		_device.Reset(new PresentParameters[] { _device.PresentationParameters});
		InitScene();
	    }
	    // The device was lost perhaps for some time
	    // Things may have changed, so we should probably
	    // reinitialize before rendering.
	    _device_lost = false;
	}
	
	 // Clears colour to black, depth to 1 and stencil to 1 before each frame.
	 _device.Clear( ClearFlags.Target | ClearFlags.ZBuffer | ClearFlags.Stencil,
		       Color.Black, 1.0f, 1 );

	_device.BeginScene();
	
	// Fog applies to the 3D pass and is turned off before the text overlay.
	_device.RenderState.FogEnable = true ;
	_camsys.SetCamera(_device);
	_scene.Display(_device);
	_glow.RenderGlow(_device, _scene);
	_flag.Display(_device);
	_device.RenderState.FogEnable = false ;
	
	
	switch (_mode)
	{
	    case DisplayMode.ShowTitle:
		if (_prodsys.GetTitle() != null)
		{
		    _device.SamplerState[0].MinFilter = TextureFilter.Linear;
		    _device.SamplerState[0].MagFilter = TextureFilter.Linear;
		    _device.SamplerState[0].MipFilter = TextureFilter.Linear;
		    string str = _prodsys.GetTitle();
		    Rectangle textrect = _backrect;

		    // Each text is drawn twice, black and then white shifted 3 pixels up and left, which
		    // gives a drop shadow.
		    _d3dfont_title.DrawText(null,str,textrect, 
			DrawTextFormat.Center| DrawTextFormat.VerticalCenter,
			Color.Black);
		    textrect.Offset(-3,-3);
		    _d3dfont_title.DrawText(null,str,textrect, 
			DrawTextFormat.Center| DrawTextFormat.VerticalCenter,
			Color.White);
		}
	        break;
	    case DisplayMode.ShowProd:
	    {
		string str = _prodsys.GetProdText();
		_device.SamplerState[0].MinFilter = TextureFilter.Linear;
	        _device.SamplerState[0].MagFilter = TextureFilter.Linear;
	        _device.SamplerState[0].MipFilter = TextureFilter.Linear;
		
		Rectangle textrect = _backrect;
		// Prod text starts 50 pixels in from the top-left corner; the list and results views use
		// 20.
		textrect.X += 50;
		textrect.Y += 50;
		_d3dfont.DrawText(null,str,textrect, 0,Color.Black);
		textrect.Offset(-3,-3);
		_d3dfont.DrawText(null,str,textrect, 0,Color.White);
		if (_show_screenshots)
		    DrawScreenshots();
		break;
	    }
	    case DisplayMode.ShowList:
	    {
		_device.SamplerState[0].MinFilter = TextureFilter.Linear;
	        _device.SamplerState[0].MagFilter = TextureFilter.Linear;
	        _device.SamplerState[0].MipFilter = TextureFilter.Linear;
		
		string str = _prodsys.GetPlaylist();
		Rectangle textrect = _backrect;
		textrect.X += 20;
		textrect.Y += 20;
		_d3dfont.DrawText(null,str,textrect, 0,Color.Black);
		textrect.Offset(-3,-3);
		_d3dfont.DrawText(null,str,textrect, 0,Color.White);	
		break;
	    }
	    case DisplayMode.ShowResults:
	    {
		_device.SamplerState[0].MinFilter = TextureFilter.Linear;
	        _device.SamplerState[0].MagFilter = TextureFilter.Linear;
	        _device.SamplerState[0].MipFilter = TextureFilter.Linear;
		
		// _level selects which results GetEntries returns; the '+' and '-' keys change it.
		string str = _prodsys.GetEntries(_level);
		Rectangle textrect = _backrect;
		textrect.X += 20;
		textrect.Y += 20;
		_d3dfont.DrawText(null,str,textrect, DrawTextFormat.Center | DrawTextFormat.VerticalCenter,Color.Black);
		textrect.Offset(-3,-3);
		_d3dfont.DrawText(null,str,textrect, DrawTextFormat.Center | DrawTextFormat.VerticalCenter,Color.White);	
		break;
	    }
		
	}
	// common
	DrawFade( 0.1f );
	_device.EndScene();

	try
	{
	    // A lost device at Present is only flagged here; recovery happens at the start of a later
	    // Render.
	    _device.Present();
	}
	catch (DeviceLostException)
	{
	    _device_lost = true;
	}
    }

    protected override void OnKeyPress( KeyPressEventArgs e )
    {
	switch ((int)e.KeyChar)
	{
	    // Backspace steps back in any display mode, unlike space.
	    case 8: // backspace
		_prodsys.Prev();
		_camsys.ChangeCamera();
		break;
	    case 32: // space
		// From any other mode, space first switches to the prod view; only in that view does it
		// advance to the next prod.
		if (_mode == DisplayMode.ShowProd)
		{
		    _prodsys.Next();
		    _camsys.ChangeCamera();
		}
		else
		    _mode= DisplayMode.ShowProd;
		break;
	    // Rendering is switched off around ProdSystem.Run and switched back on once Run returns.
	    case 13:
		Shutdown();
		_prodsys.Run();
		Restore();
		break;
	    case 'c':
		_camsys.ChangeCamera();
		break;
	    case 's':
		_show_screenshots = !_show_screenshots;
		break;
	    case 'x':
		Close();
		break;
	    case 'f':
		ToggleFade();
		break;
	    case 'l':
		_mode = DisplayMode.ShowList;
		break;
	    case 'r':
		_mode = DisplayMode.ShowResults;
		break;
	    case 't':
		_mode= DisplayMode.ShowTitle;
		break;
	    case 'p':
		_mode= DisplayMode.ShowProd;
		break;
	    case '+': 
		_level++;
		if (_level > ProdSystem.MaxLevels)
		    _level = ProdSystem.MaxLevels;
		break;
	    case '-':
		_level--;
		if (_level < 0)
		    _level = 0;
		break;
	}
    }
    
    private void ToggleFade()
    {
	// A speed of 0 (the start value) or a negative speed turns to fading in; a positive speed
	// turns to fading out.
	if (fade_speed <= 0.0f)
	    fade_speed = 1.0f;
	else
	    fade_speed = -1.0f;
    }
    
    private void DrawFade( float dt )
    {
	// Nothing is drawn once the overlay is clear and not fading in. Example: with speed 1 and dt
	// 0.1, the factor goes from 0 to 1 in ten frames; after a toggle it drops 0.1 per frame until
	// it is no longer above 0.
	if ((fade_factor > 0.0f) || (fade_speed > 0.0f))
	{
	    // The factor moves only while it has room in the current direction. It can step slightly
	    // past 0 or 1, and Rect2d clamps the result.
	    if ((fade_factor > 0.0f && fade_speed < 0.0f) ||
		(fade_factor < 1.0f && fade_speed > 0.0f))
		fade_factor += fade_speed * dt;

	    _rect2d.Draw(_device,
			 _backrect,
			 fade_factor, 
			 System.Drawing.Color.Black);
	}
    }
    
    public void DrawScreenshots()
    {
	Microsoft.DirectX.Direct3D.Texture[] screenshots =
				_prodsys.GetScreenshots();
	 
	if (screenshots != null)
	{
	    // Switches screenshot every two wall-clock seconds. With 3 screenshots, second 10 gives
	    // 10/2 = 5, and 5 % 3 = 2.
	    Microsoft.DirectX.Direct3D.Texture tex =
					screenshots[(DateTime.Now.Second/2)%screenshots.Length];
	    // Display a little thumbnail
	    Rectangle rect = new Rectangle(0,0,320,240);
	    // A 320x240 thumbnail placed 10 pixels in from the top-right corner. The black rectangle
	    // drawn first, with the texture inset by 2 pixels, forms a border.
	    rect.Offset(_backrect.Right-(rect.Width+10), _backrect.Top+10);
	    _rect2d.Draw(_device, rect, 1.0f,Color.Black);
	    // The flag effect is given the same screenshot texture.
	    _flag.SetCurrentTexture(tex);
	    rect.Inflate(-2,-2);
	    _rect2d.Draw(_device,rect,1.0f,Color.White,tex);
	    // Unbinds the texture so later untextured Rect2d draws, such as the fade, do not sample
	    // it.
	    _device.SetTexture(0,null);
	}
    }

    public void Setup(ProdSystem prodsys)
    {
	// Screenshots are loaded onto this viewer's device, so Init must already have created it.
	prodsys.LoadScreenshots(_device);
	switch (prodsys.GetPlayMode())
	{
	    case PlayMode.Demoshow:
	    case PlayMode.Results:
	        _mode = DisplayMode.ShowTitle;
		break;
	}

	_prodsys = prodsys;
    }
	
    // Called during initial app startup, this function
    // performs all the permanent initialization.
    public bool Init()
    {
	InitializeGraphics();
	return InitScene();
    }

    // Sets up the graphics environment for rendering
    public bool InitScene()
    {
	_scene = new Scene.Scene();
	// These relative paths are resolved against the process's current directory.
	_scene.Load(_device, "../../data/airtunnel.scene");
	_glow = new EffectGlow(_device, 5);
	_flag = new EffectFlag(_device, "../../data/flag.bmp", 20,20);


	_camsys = new CameraSystem();

	_camsys.AddCamera(new Camera(new Vector3(21.0f, 15.0f,0.0f),
				     new Vector3(0.0f,0.0f,0.0f), 0.0f));
	_camsys.AddCamera(new Camera(new Vector3(2.0f, 64.0f,12.0f ),
				     new Vector3(6.0f, 0.0f,4.0f), 0.0f));
	_camsys.AddCamera(new Camera(new Vector3(5.0f, 50.0f,31.0f ),
				     new Vector3(-3.0f, -2.0f,23.0f), 0.0f));

	_rect2d = new Rect2d(_device);

	_font = new System.Drawing.Font("Arial", 16.0f);
	_d3dfont = new Microsoft.DirectX.Direct3D.Font(_device, _font);

	_font_title = new System.Drawing.Font("Verdana", 32.0f);
	_d3dfont_title = new Microsoft.DirectX.Direct3D.Font(_device, _font_title);
	
	_active = true;

	_device.RenderState.FogColor = System.Drawing.Color.Black;
	_device.RenderState.FogEnable = true ;
	_device.RenderState.FogDensity = 0.02f ;
	_device.RenderState.FogVertexMode = FogMode.Exp;
	
	_device.RenderState.Ambient = Color.Black;
	_device.RenderState.Lighting = true ;
	_device.RenderState.SpecularEnable = true ;
	
	// The extra light goes in the slot indexed by the scene's light count, after slots 0 to
	// Count-1.
	InitLight(_device.Lights[_scene._lights.Count],30.0f,34f,17f);
	
	Material matDif = new Material();
	matDif.Emissive = System.Drawing.Color.Black;
	matDif.Ambient = System.Drawing.Color.Black;
	matDif.Diffuse = System.Drawing.Color.FromArgb(235,247,255);
	matDif.Specular = System.Drawing.Color.White;
	matDif.SpecularSharpness = 20.0f ;
	_device.Material = matDif;

	return true;
    }

    protected void Shutdown()
    {
	_active=false;
    }
    
    protected void Restore()
    {
	_active = true ;
    }
    
    // Prevent DirectX from changing the size of the window when user tries 
    // to resize the window
    protected void OnDeviceResizing(object sender, System.ComponentModel.CancelEventArgs e)
    {
    // Cancelling stops Direct3D from resizing the back buffer when the window changes size.
    e.Cancel = true;
    }
    
    // Track state of window explicitly
    protected override void OnResize( System.EventArgs e )
    {
	// Rendering stops while the window is minimized or not visible and resumes on the next resize
	// that shows it.
	_active = ((this.WindowState != FormWindowState.Minimized) && 
		   (this.Visible == true));
    }
    
    private void InitializeComponent()
    {
	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(_backrect.Width, _backrect.Height);
	this.ControlBox = false;
	this.MaximizeBox = false;
	this.MinimizeBox = false;
	this.Name = "Viewer";
	this.StartPosition = FormStartPosition.CenterScreen;
	if (_fullscreen)
	{
	   this.FormBorderStyle = FormBorderStyle.FixedSingle;
	   this.WindowState = FormWindowState.Maximized;
	}
	else
	{
	   this.FormBorderStyle = FormBorderStyle.Sizable;
	}
    }

    private void Viewer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
	// Runs when the window closes; Main sees Created go false and leaves its render loop.
	_d3dfont.Dispose();
        _device.Dispose();
    }


}
}
