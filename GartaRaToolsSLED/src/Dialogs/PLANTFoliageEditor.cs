/*
 * Shows a PLANTFoliage in a property grid on the right and previews its texture in a scrolling
 * panel on the left. The constructor binds the grid and subscribes to TextureNameChanged, so each
 * name edit reloads the preview from disk.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class PLANTFoliageEditor : System.Windows.Forms.Form
	{
		private GartaRa.Common.Controls.PropertyEditor PropertyBox;
		private PLANTFoliage m_kFoliage;
		/// <summary>
		/// The setter only swaps the field; the grid and the event subscription stay on the
		/// constructor's object, while the handler reads the texture name through this property.
		/// </summary>
		public PLANTFoliage Foliage
		{
			get {return m_kFoliage; }
			set {m_kFoliage = value; }
		}

		private System.Windows.Forms.Panel PictureHolder;
		private System.Windows.Forms.PictureBox TexturePreview;
		private System.Windows.Forms.Splitter splitter1;
	
		private System.ComponentModel.Container components = null;

		public PLANTFoliageEditor(PLANTFoliage kFoliage)
		{
			InitializeComponent();
			m_kFoliage = kFoliage;
			PropertyBox.SelectedObject = kFoliage;
			m_kFoliage.TextureNameChanged += new EventHandler(HandleTextureNameChanged);
			// Runs the handler once to show the starting texture; it ignores sender and args, so
			// nulls are fine.
			HandleTextureNameChanged(null, null);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.PropertyBox = new GartaRa.Common.Controls.PropertyEditor();
			this.PictureHolder = new System.Windows.Forms.Panel();
			this.TexturePreview = new System.Windows.Forms.PictureBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.PictureHolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// PropertyBox
			// 
			this.PropertyBox.Dock = System.Windows.Forms.DockStyle.Right;
			this.PropertyBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.PropertyBox.IsBindVectorControls = false;
			this.PropertyBox.Location = new System.Drawing.Point(200, 0);
			this.PropertyBox.Name = "PropertyBox";
			this.PropertyBox.SelectedObject = null;
			this.PropertyBox.Size = new System.Drawing.Size(360, 197);
			this.PropertyBox.TabIndex = 0;
			// 
			// PictureHolder
			// 
			this.PictureHolder.AutoScroll = true;
			this.PictureHolder.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.TexturePreview});
			this.PictureHolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PictureHolder.Name = "PictureHolder";
			this.PictureHolder.Size = new System.Drawing.Size(560, 197);
			this.PictureHolder.TabIndex = 1;
			// 
			// TexturePreview
			// 
			this.TexturePreview.Name = "TexturePreview";
			this.TexturePreview.Size = new System.Drawing.Size(200, 197);
			this.TexturePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.TexturePreview.TabIndex = 0;
			this.TexturePreview.TabStop = false;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(197, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 197);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// PLANTFoliageEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(560, 197);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.splitter1,
																		  this.PropertyBox,
																		  this.PictureHolder});
			this.Name = "PLANTFoliageEditor";
			this.Text = "Foliage Editor";
			this.PictureHolder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	
		/// <summary>
		/// Tries a .png then a .pna of the texture name in TeslaDir's textures folder; with neither found the
		/// preview is cleared, so an old image never stays for a new name.
		/// </summary>
		private void HandleTextureNameChanged(object sender, EventArgs e) {
			if ( TexturePreview.Image != null ) {
				// The old bitmap is detached before disposal so the picture box never paints a
				// disposed image; disposing also frees its file handle.
				Image kOldImage = TexturePreview.Image;
				TexturePreview.Image = null;
				kOldImage.Dispose();
			}
			string kTextureName = Foliage.TextureName;
			// Plain concatenation, so App.TeslaDir must end with a separator.
			string kTexturePath = App.TeslaDir + "pc/textures/";
			string kFullPath    = kTexturePath + kTextureName + ".png";
			if ( System.IO.File.Exists(kFullPath) ) {
				TexturePreview.Image = new Bitmap(kFullPath);
				return;
			}

			kFullPath = kTexturePath + kTextureName + ".pna";
			if ( System.IO.File.Exists(kFullPath) ) {
				TexturePreview.Image = new Bitmap(kFullPath);
				return;
			}

			TexturePreview.Image = null;
		}
	}
}
