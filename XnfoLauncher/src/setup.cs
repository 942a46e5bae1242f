/*
 * Shows a dialog for choosing one of a fixed list of demoshows and setting display options. Each
 * Launch loads the chosen show, opens a 3D Viewer and pumps its render loop until the viewer
 * window closes, then shows the dialog again. The loop ends when the dialog returns anything other
 * than OK, or when a DirectX error breaks out of it. Options are read from the current user's
 * registry when the dialog loads and are written back after a show loads successfully.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace XnfoLauncher
{
public class Setup : System.Windows.Forms.Form
{
    private System.Windows.Forms.Button btnLaunch;
    private System.Windows.Forms.Button btnExit;
    private System.Windows.Forms.CheckBox cbExtractStart;
    private System.Windows.Forms.CheckBox cbFullScreen;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.ListBox listDemoshow;
    private System.Windows.Forms.Label lblHelp;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public Setup()
    {
	//
	// Required for Windows Form Designer support
	//
	InitializeComponent();
    }
    
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
	if( disposing )
	{
	    if(components != null)
	    {
		components.Dispose();
	    }
	}
	base.Dispose( disposing );
    }
    
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Setup));
        this.btnLaunch = new System.Windows.Forms.Button();
        this.btnExit = new System.Windows.Forms.Button();
        this.cbExtractStart = new System.Windows.Forms.CheckBox();
        this.cbFullScreen = new System.Windows.Forms.CheckBox();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.listDemoshow = new System.Windows.Forms.ListBox();
        this.lblHelp = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // btnLaunch
        // 
        this.btnLaunch.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnLaunch.Location = new System.Drawing.Point(352, 152);
        this.btnLaunch.Name = "btnLaunch";
        this.btnLaunch.Size = new System.Drawing.Size(112, 23);
        this.btnLaunch.TabIndex = 0;
        this.btnLaunch.Text = "&Launch !";
        // 
        // btnExit
        // 
        this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Abort;
        this.btnExit.Location = new System.Drawing.Point(352, 248);
        this.btnExit.Name = "btnExit";
        this.btnExit.Size = new System.Drawing.Size(112, 23);
        this.btnExit.TabIndex = 1;
        this.btnExit.Text = "&Exit";
        // 
        // cbExtractStart
        // 
        this.cbExtractStart.Location = new System.Drawing.Point(352, 216);
        this.cbExtractStart.Name = "cbExtractStart";
        this.cbExtractStart.Size = new System.Drawing.Size(120, 24);
        this.cbExtractStart.TabIndex = 9;
        this.cbExtractStart.Text = "Extract all at &start";
        // 
        // cbFullScreen
        // 
        this.cbFullScreen.Location = new System.Drawing.Point(352, 184);
        this.cbFullScreen.Name = "cbFullScreen";
        this.cbFullScreen.Size = new System.Drawing.Size(112, 24);
        this.cbFullScreen.TabIndex = 10;
        this.cbFullScreen.Text = "&Full Screen";
        // 
        // pictureBox1
        // 
        this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
        this.pictureBox1.Location = new System.Drawing.Point(0, 0);
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.Size = new System.Drawing.Size(451, 138);
        this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        this.pictureBox1.TabIndex = 11;
        this.pictureBox1.TabStop = false;
	// 
        // listDemoshow
        // 
        this.listDemoshow.Location = new System.Drawing.Point(8, 152);
        this.listDemoshow.Name = "listDemoshow";
        this.listDemoshow.Size = new System.Drawing.Size(336, 95);
        this.listDemoshow.TabIndex = 12;
	this.listDemoshow.DoubleClick += new System.EventHandler(this.listDemoshow_DoubleClick);
	// 
        // lblHelp
        // 
        this.lblHelp.Location = new System.Drawing.Point(8, 256);
        this.lblHelp.Name = "lblHelp";
        this.lblHelp.Size = new System.Drawing.Size(352, 16);
        this.lblHelp.TabIndex = 13;
        this.lblHelp.Text = "Help : [enter] run,  [space] next, [backspace] previous, [L] list, [X] exit.";
        // 
        // Setup
        // 
        this.AcceptButton = this.btnLaunch;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.BackColor = Color.FromArgb(49,88,129);
        this.CancelButton = this.btnExit;
        this.ClientSize = new System.Drawing.Size(474, 279);
        this.Controls.Add(this.btnExit);
        this.Controls.Add(this.lblHelp);
        this.Controls.Add(this.listDemoshow);
        this.Controls.Add(this.pictureBox1);
        this.Controls.Add(this.cbFullScreen);
        this.Controls.Add(this.cbExtractStart);
        this.Controls.Add(this.btnLaunch);
	this.ForeColor = Color.White;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = "Setup";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Epidemic CD EP 2";
	this.Load += new System.EventHandler(this.Setup_Load);
        this.ResumeLayout(false);
    }
    #endregion
    
    /// <summary>
    /// Describes one show: the text shown in the list, a directory, and the path of its .xnfo file.
    /// Main passes the last two to ProdSystem.Load.
    /// </summary>
    public struct DemoshowDesc
    {
	public string name;
	public string dir;
	public string xnfo;
	
	public DemoshowDesc(string n, string d, string x)
	{
	    name = n;
	    dir = d;
	    xnfo = x;
	}
    }
    
    [STAThread]
    static void Main()
    {
	DialogResult result = DialogResult.OK;
	Setup launcher = new Setup();
	
	DemoshowDesc[] all_demoshows = { 
 	    new DemoshowDesc("Theme : Feel the Concept (16 prods)",
	                     "ultraconcept/",
	                     "ultraconcept/ultraconcept.demoshow.xnfo"),
 	    new DemoshowDesc("Theme : Epidemic (13 prods)",
	                     "epidemic/",
			     "epidemic/epidemic.demoshow.xnfo"),
 	    new DemoshowDesc("Theme : Minimal Animal (6 prods)",
	                     "minimal-animal/",
		             "minimal-animal/ma.demoshow.xnfo"),
 	    new DemoshowDesc("Theme : Ca poutre (11 prods)",
	                     "capoutre/",
			     "capoutre/capoutre.demoshow.xnfo"),
 	    new DemoshowDesc("Scene.org Awards 2002 (26 prods)",
	                     "scene.org-awards/",
	                     "scene.org-awards/awards.demoshow.xnfo"),
 	    new DemoshowDesc("BreakPoint 2003 (14 prods)",
	                     "bp03/",
			     "bp03/bp03.demoshow.xnfo")
	};
        // List positions match array indices, and Main relies on this when it reads SelectedIndex
        // back into all_demoshows.
        foreach (DemoshowDesc d in all_demoshows)
	   launcher.listDemoshow.Items.Add(d.name);

	// Preselecting the first entry gives SelectedIndex a valid array index even if the user
	// launches without choosing.
	launcher.listDemoshow.SelectedIndex = 0;

        // Exit returns Abort, and closing the dialog by other means returns Cancel; both end the
        // loop.
        while (result == DialogResult.OK)
	{
	    result = launcher.ShowDialog();
	    
	    if (result == DialogResult.OK)
	    {
		Progress popup = new Progress();
		popup.Show();
		popup.Set("Warming up...",0);
		
		Viewer view = new Viewer(launcher.cbFullScreen.Checked);
		
		// compute path
		DemoshowDesc dmd =
		    all_demoshows[launcher.listDemoshow.SelectedIndex];

		// Class that manages demoshow configuration
		ProdSystem prodsys = new ProdSystem();
		// If loading fails, the popup and the viewer are disposed, the error is shown and the
		// dialog comes back; the viewer has no device yet at this point.
		try
		{
		    // Load demoshow parameters
		    prodsys.Load(dmd.xnfo,dmd.dir,
		                 System.IO.Path.GetTempPath(),
				 launcher.cbExtractStart.Checked,
				 PlayMode.Demoshow,
				 new ProdSystem.GiveProgress(popup.Set));
		    // extract all screenshots in temp dir
		    popup.Set("Extracts screenshots.",100);
		    prodsys.ExtractScreenshots();
		    
		    // Settings are saved only after the show has loaded without an XnfoException.
		    launcher.SaveConfig();
		}
		catch (Xnfo.Model.XnfoException e)
		{
		    popup.Dispose();
		    view.Dispose();
		    MessageBox.Show("Cannot load files :\n"+e.FullMessage+"\nStack :\n"+e.StackTrace,"Error");
		    continue;
		}
		
	        // Haa! Let's show that!
		try {	
		    popup.Set("Create 3D Display, have fun !",100);
		    view.Init();
		    view.Setup(prodsys);
		    view.Show();
		    
		    popup.Dispose();
		    
		    // Created turns false once the viewer form closes. Sleep(0) gives up the rest of the
		    // time slice, and DoEvents handles keys and the close message.
		    while (view.Created) 
		    {
			view.Render();
			
			Thread.Sleep(0);
			
			Application.DoEvents();
		    }
		}
		catch (DirectXException e)
		{
		    // A DirectX failure leaves the outer loop, which ends the program instead of returning
		    // to the dialog.
		    popup.Dispose();
		    MessageBox.Show("Cannot play 3d scene : \n" + Xnfo.Model.XnfoException.GetFullMessage(e), "Error");
		    break;
		}
		view.Dispose();
	    }
	}
    }
    private void LoadConfig()
    {
	Microsoft.Win32.RegistryKey key;
	key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Epidemic CD ep 2");
	// Without the key, the check boxes keep their designer defaults. SaveConfig stores the
	// booleans as text, "True" or "False", which bool.Parse reads back.
	if (key != null)
	{
	    cbFullScreen.Checked =  
			bool.Parse(key.GetValue("fullscreen","false") as string);
	    cbExtractStart.Checked = 
			bool.Parse(key.GetValue("extractstart","false") as string);
	    key.Close();
	}
    }
    private void SaveConfig()
    {
	Microsoft.Win32.RegistryKey key;
	// CreateSubKey opens the key, or creates it if it is absent, so saving also works on the first
	// run.
	key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Epidemic CD ep 2");
	key.SetValue("fullscreen",cbFullScreen.Checked);
	key.SetValue("extractstart",cbExtractStart.Checked);
	key.Close();
    }

    private void Setup_Load(object sender, System.EventArgs e)
    {
	LoadConfig();
    }

    /// <summary>
    /// Double-clicking a showcase acts like Launch.
    /// </summary>
    private void listDemoshow_DoubleClick(object sender, System.EventArgs e)
    {
	this.DialogResult = DialogResult.OK;
	this.Close();
    }
}

}
