/*
 * Shows a dialog for one vegetation layer. The constructor copies the layer's name, main plant and
 * editor plant into text boxes and two private fields. The two "..." buttons load a .plant file
 * through the SLED instance, extract and fix up its plant, and store it in the matching field,
 * while Clear empties only the editor field. Ok checks the name and main plant, then copies all
 * three values onto the layer and closes with DialogResult.OK. Cancel closes with
 * DialogResult.Cancel.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;
using GartaRa.Common.Controls;

#endregion

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits a layer through working copies of its name and plants. The layer is written only when
	/// Ok passes validation, so Cancel or closing the form leaves it unchanged.
	/// </summary>
	public class VegetationEditDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The initial folder for both plant file pickers, built by appending "pc/terrain/PLANT/"
		/// to App.TeslaDir.
		/// </summary>
		public static string PLANTDir
		{
			get
			{
				return (GartaRa.Tools.SLED.App.TeslaDir + "pc/terrain/PLANT/");
			}
		}

		/// <summary>
		/// Setting this after construction changes which layer Ok writes to, but does not refresh
		/// the text boxes, which still show the constructor's layer.
		/// </summary>
		public HabitatVegetationLayer Layer
		{
			get
			{
				return m_kLayer;
			}

			set
			{
				m_kLayer = value;
			}
		}

		private System.ComponentModel.Container components = null;

		public VegetationEditDialog(HabitatVegetationLayer kLayer)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// kLayer must not be null, because the next lines read its members.
			m_kLayer = kLayer;

			LayerNameTB.Text = m_kLayer.Name;
			// A null plant shows as "None" rather than leaving the designer's placeholder text.
			m_kPlant = m_kLayer.Plant;
            if (m_kLayer.Plant != null)
            {
                PLANTNameTB.Text = m_kLayer.Plant.Name;
            }
            else
            {
                PLANTNameTB.Text = "None";
            }

			// The editor plant gets the same "None" display as the main plant when it is null.
			m_kEditorPlant = m_kLayer.EditorPlant;
            if (m_kLayer.EditorPlant != null)
            {
                EditorPLANTNameTB.Text = m_kLayer.EditorPlant.Name;
            }
            else
            {
                EditorPLANTNameTB.Text = "None";
            }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code




		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.LayerNameTB = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.PLANTNameTB = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.ButtonPLANT = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.EditorPLANTNameTB = new System.Windows.Forms.TextBox();
			this.ButtonEditorPLANT = new System.Windows.Forms.Button();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.ButtonClearEditor = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// LayerNameTB
			// 
			this.LayerNameTB.Location = new System.Drawing.Point(88, 8);
			this.LayerNameTB.Name = "LayerNameTB";
			this.LayerNameTB.Size = new System.Drawing.Size(152, 20);
			this.LayerNameTB.TabIndex = 0;
			this.LayerNameTB.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Name:";
			// 
			// PLANTNameTB
			// 
			this.PLANTNameTB.Location = new System.Drawing.Point(88, 40);
			this.PLANTNameTB.Name = "PLANTNameTB";
			this.PLANTNameTB.Size = new System.Drawing.Size(152, 20);
			this.PLANTNameTB.TabIndex = 2;
			this.PLANTNameTB.Text = "textBox2";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "PLANT:";
			// 
			// ButtonPLANT
			// 
			this.ButtonPLANT.Location = new System.Drawing.Point(248, 40);
			this.ButtonPLANT.Name = "ButtonPLANT";
			this.ButtonPLANT.Size = new System.Drawing.Size(24, 23);
			this.ButtonPLANT.TabIndex = 4;
			this.ButtonPLANT.Text = "...";
			this.ButtonPLANT.Click += new System.EventHandler(this.ButtonPLANT_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 23);
			this.label3.TabIndex = 3;
			this.label3.Text = "Editor PLANT:";
			// 
			// EditorPLANTNameTB
			// 
			this.EditorPLANTNameTB.Location = new System.Drawing.Point(88, 80);
			this.EditorPLANTNameTB.Name = "EditorPLANTNameTB";
			this.EditorPLANTNameTB.Size = new System.Drawing.Size(152, 20);
			this.EditorPLANTNameTB.TabIndex = 2;
			this.EditorPLANTNameTB.Text = "textBox2";
			// 
			// ButtonEditorPLANT
			// 
			this.ButtonEditorPLANT.Location = new System.Drawing.Point(248, 80);
			this.ButtonEditorPLANT.Name = "ButtonEditorPLANT";
			this.ButtonEditorPLANT.Size = new System.Drawing.Size(24, 23);
			this.ButtonEditorPLANT.TabIndex = 4;
			this.ButtonEditorPLANT.Text = "...";
			this.ButtonEditorPLANT.Click += new System.EventHandler(this.ButtonEditorPLANT_Click);
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(64, 136);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 5;
			this.ButtonOk.Text = "Ok";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(152, 136);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 6;
			this.ButtonCancel.Text = "Cancel";
			this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// ButtonClearEditor
			// 
			this.ButtonClearEditor.Location = new System.Drawing.Point(280, 80);
			this.ButtonClearEditor.Name = "ButtonClearEditor";
			this.ButtonClearEditor.Size = new System.Drawing.Size(40, 23);
			this.ButtonClearEditor.TabIndex = 7;
			this.ButtonClearEditor.Text = "Clear";
			this.ButtonClearEditor.Click += new System.EventHandler(this.ButtonClearEditor_Click);
			// 
			// VegetationEditDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(330, 167);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonClearEditor,
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.ButtonPLANT,
																		  this.label2,
																		  this.PLANTNameTB,
																		  this.label1,
																		  this.LayerNameTB,
																		  this.label3,
																		  this.EditorPLANTNameTB,
																		  this.ButtonEditorPLANT});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "VegetationEditDialog";
			this.Text = "Edit Vegetation Layer...";
			this.ResumeLayout(false);

		}
		#endregion

		

		private System.Windows.Forms.TextBox LayerNameTB;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox PLANTNameTB;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button ButtonPLANT;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox EditorPLANTNameTB;
		private System.Windows.Forms.Button ButtonEditorPLANT;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;
		private System.Windows.Forms.Button ButtonClearEditor;

		private HabitatVegetationLayer	m_kLayer;

		/// <summary>
		/// These hold the picks in progress; null means no plant is chosen.
		/// </summary>
		private PLANTPlant				m_kPlant;
		private PLANTPlant				m_kEditorPlant;


		/// <summary>
		/// Only the editor plant can be cleared, because Ok rejects a missing main plant.
		/// </summary>
		private void ButtonClearEditor_Click(object sender, System.EventArgs e)
		{
			m_kEditorPlant = null;
			EditorPLANTNameTB.Text  = "None";
		}

		/// <summary>
		/// Picks the main plant from a .plant file. RestoreDirectory puts the process working
		/// directory back after the dialog closes.
		/// </summary>
		private void ButtonPLANT_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "PLANT Files (*.plant)|*.plant";
			dlg.InitialDirectory = PLANTDir;
			dlg.RestoreDirectory = true;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				// If the load returns null, the previous plant and its text are kept.
				IPropertyHolder kHolder = TeslaClientSLED.SLEDInstance.LoadTerrainFile(dlg.FileName, false);
				if (kHolder != null)
				{
					// The cast throws InvalidCastException if the loaded holder is not a
					// PLANTFile.
					PLANTFile kFile = (PLANTFile)kHolder;
					PLANTPlant kPlant = kFile.ExtractPlant();
					if (kPlant != null) kPlant.Fixup(kFile);
					// This is assigned even when null, so a file with no extractable plant clears
					// the main plant, and Ok will then refuse with "Plant not valid."
					m_kPlant = kPlant;
					if (kPlant != null)
					{	
						// A plant with a null or empty name is shown by its full file path
						// instead.
						if (kPlant.Name != null && kPlant.Name.Length > 0)
						{
							this.PLANTNameTB.Text = kPlant.Name;
						}
						else
						{
							PLANTNameTB.Text = dlg.FileName;
						}
					}
					else
					{
						PLANTNameTB.Text  = "None";
					}
				}
			}		
		}

		/// <summary>
		/// Same flow as the main plant button, but it sets only the optional editor plant.
		/// </summary>
		private void ButtonEditorPLANT_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "PLANT Files (*.plant)|*.plant";
			dlg.InitialDirectory = PLANTDir;
			dlg.RestoreDirectory = true;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				IPropertyHolder kHolder = TeslaClientSLED.SLEDInstance.LoadTerrainFile(dlg.FileName, false);
				if (kHolder != null)
				{
					PLANTFile kFile = (PLANTFile)kHolder;
					PLANTPlant kPlant = kFile.ExtractPlant();
					if (kPlant != null) kPlant.Fixup(kFile);
					// A null plant here just clears the editor plant, which Ok accepts.
					m_kEditorPlant = kPlant;
					if (kPlant != null)
					{
						if (kPlant.Name != null && kPlant.Name.Length > 0)
						{
							this.EditorPLANTNameTB.Text = kPlant.Name;
						}
						else
						{
							EditorPLANTNameTB.Text = dlg.FileName;
						}
					}
					else
					{
						EditorPLANTNameTB.Text  = "None";
					}
				}
			}		
		}

		private void ButtonCancel_Click(object sender, System.EventArgs e)
		{
			// The designer also gives this button DialogResult.Cancel and makes it the form's
			// CancelButton, so Esc ends the dialog the same way.
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// The name must be non-empty and the main plant set; the editor plant may be null. If a
		/// check fails, the dialog stays open and the layer is untouched.
		/// </summary>
		private void ButtonOk_Click(object sender, System.EventArgs e)
		{	
			// Only length is checked, so a name of a single space (length 1) passes.
			if (LayerNameTB.Text.Length > 0)
			{
				if (m_kPlant != null)
				{
					// Layer is usually the object the caller passed in, so callers that still hold
					// it, such as the manager's list, see these changes directly.
					Layer.Name					= LayerNameTB.Text;
					Layer.Plant					= m_kPlant;
					Layer.EditorPlant			= m_kEditorPlant;
					this.DialogResult			= DialogResult.OK;
					Close();
				}
				else
				{
					MessageBox.Show(this,"Plant not valid.","Error");
				}
			}
			else
			{
				MessageBox.Show(this,"Name not valid.","Error");
			}
		}

	}
}
