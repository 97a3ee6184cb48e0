/*
 * A dialog for editing a leaf's levels of detail (LODs) and their sample points in a four-way 3D
 * view next to three property editors. The constructor builds a private world, links the sample
 * edit mode to the sample property editor, and lists the LODs. Selecting a LOD is the central
 * step: it loads that LOD into the view, the edit mode and the LOD editor, and rebuilds one widget
 * per sample. Add and Remove change the leaf's LOD collection and then reselect, which runs that
 * same step. Any property edit re-renders all cameras, and closing the dialog cleans up the world.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Controls;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class PLANTLeafEditorDialog : System.Windows.Forms.Form
	{
		TeslaWorld m_kWorld;
		public TeslaWorld World { get {return m_kWorld;} }

		PLANTLeaf m_kLeaf;
		public PLANTLeaf Leaf { get {return m_kLeaf; } }
		
		private System.Windows.Forms.Panel EditPanel;
		private System.Windows.Forms.ListBox LODList;
		private System.Windows.Forms.Button AddLOD;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private GartaRa.Common.Controls.PropertyEditor SamplePropertyEditor;

		private System.ComponentModel.Container components = null;
		private GartaRa.Common.Controls.PropertyEditor LeafPropertyEditor;
		private GartaRa.Common.Controls.PropertyEditor LODPropertyEditor;
		private FourWayViewPanel ViewPanel;

		private PLANTLeafSamplePointEditMode m_kEditMode;

		public PLANTLeafEditorDialog(PLANTLeaf kLeaf) {
			InitializeComponent();
			m_kWorld = new TeslaWorld(TeslaClient.Instance);
			m_kLeaf = kLeaf;
			LeafPropertyEditor.SelectedObject = m_kLeaf;

			// Create our sample edit mode
			m_kEditMode = new PLANTLeafSamplePointEditMode();
			m_kEditMode.SampleEditor = SamplePropertyEditor;

			// We have to wait until after the world has been initialized to add
			// our default modes
			ViewPanel.Init(m_kWorld);
			// Modes are pushed in order, so the sample edit mode sits above the camera mode.
			ViewPanel.PushMode(new BasicCameraMode());
			ViewPanel.PushMode(m_kEditMode);

			for ( int i = 0; i < Leaf.LODS.Children.Count; i++ )
				LODList.Items.Add("LOD " + i);
			// This runs LODList_SelectedIndexChanged to load LOD 0, and it throws if the leaf has
			// no LODs.
			LODList.SelectedIndex = 0;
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

		protected override void OnClosed(EventArgs e) {
			base.OnClosed (e);
			// The world is created by this dialog, so it is cleaned up here when the dialog
			// closes.
			m_kWorld.Cleanup();
		}

		#region Windows Form Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.EditPanel = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.LeafPropertyEditor = new GartaRa.Common.Controls.PropertyEditor();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.SamplePropertyEditor = new GartaRa.Common.Controls.PropertyEditor();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.LODPropertyEditor = new GartaRa.Common.Controls.PropertyEditor();
			this.LODList = new System.Windows.Forms.ListBox();
			this.AddLOD = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.ViewPanel = new GartaRa.Tools.SLED.Controls.FourWayViewPanel();
			this.EditPanel.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// EditPanel
			// 
			this.EditPanel.AutoScroll = true;
			this.EditPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.EditPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.groupBox3,
																					this.groupBox2,
																					this.groupBox1});
			this.EditPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.EditPanel.Location = new System.Drawing.Point(624, 0);
			this.EditPanel.Name = "EditPanel";
			this.EditPanel.Size = new System.Drawing.Size(288, 549);
			this.EditPanel.TabIndex = 5;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.LeafPropertyEditor});
			this.groupBox3.Location = new System.Drawing.Point(8, 0);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(272, 112);
			this.groupBox3.TabIndex = 6;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Leaf";
			// 
			// LeafPropertyEditor
			// 
			this.LeafPropertyEditor.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LeafPropertyEditor.Location = new System.Drawing.Point(8, 16);
			this.LeafPropertyEditor.Name = "LeafPropertyEditor";
			this.LeafPropertyEditor.SelectedObject = null;
			this.LeafPropertyEditor.Size = new System.Drawing.Size(256, 88);
			this.LeafPropertyEditor.TabIndex = 0;
			this.LeafPropertyEditor.ObjectChanged += new System.EventHandler(this.LeafPropertyEditor_ObjectChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.SamplePropertyEditor});
			this.groupBox2.Location = new System.Drawing.Point(8, 360);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(272, 176);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Sample";
			// 
			// SamplePropertyEditor
			// 
			this.SamplePropertyEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SamplePropertyEditor.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.SamplePropertyEditor.Location = new System.Drawing.Point(3, 16);
			this.SamplePropertyEditor.Name = "SamplePropertyEditor";
			this.SamplePropertyEditor.SelectedObject = null;
			this.SamplePropertyEditor.Size = new System.Drawing.Size(266, 157);
			this.SamplePropertyEditor.TabIndex = 0;
			this.SamplePropertyEditor.ObjectChanged += new System.EventHandler(this.SamplePropertyEditor_ObjectChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.LODPropertyEditor,
																					this.LODList,
																					this.AddLOD,
																					this.button1});
			this.groupBox1.Location = new System.Drawing.Point(8, 112);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(272, 240);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "LOD";
			// 
			// LODPropertyEditor
			// 
			this.LODPropertyEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.LODPropertyEditor.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LODPropertyEditor.Location = new System.Drawing.Point(8, 128);
			this.LODPropertyEditor.Name = "LODPropertyEditor";
			this.LODPropertyEditor.SelectedObject = null;
			this.LODPropertyEditor.Size = new System.Drawing.Size(256, 104);
			this.LODPropertyEditor.TabIndex = 0;
			this.LODPropertyEditor.ObjectChanged += new System.EventHandler(this.LODPropertyEditor_ObjectChanged);
			// 
			// LODList
			// 
			this.LODList.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left 
				| System.Windows.Forms.AnchorStyles.Right));
			this.LODList.Location = new System.Drawing.Point(8, 16);
			this.LODList.Name = "LODList";
			this.LODList.Size = new System.Drawing.Size(256, 69);
			this.LODList.TabIndex = 1;
			this.LODList.SelectedIndexChanged += new System.EventHandler(this.LODList_SelectedIndexChanged);
			// 
			// AddLOD
			// 
			this.AddLOD.Location = new System.Drawing.Point(8, 96);
			this.AddLOD.Name = "AddLOD";
			this.AddLOD.Size = new System.Drawing.Size(88, 23);
			this.AddLOD.TabIndex = 2;
			this.AddLOD.Text = "Add LOD";
			this.AddLOD.Click += new System.EventHandler(this.AddLOD_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(104, 96);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(88, 23);
			this.button1.TabIndex = 3;
			this.button1.Text = "Remove LOD";
			this.button1.Click += new System.EventHandler(this.RemoveLOD_Click);
			// 
			// ViewPanel
			// 
			this.ViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ViewPanel.Name = "ViewPanel";
			this.ViewPanel.Size = new System.Drawing.Size(624, 549);
			this.ViewPanel.TabIndex = 6;
			// 
			// PLANTLeafEditorDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(912, 549);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ViewPanel,
																		  this.EditPanel});
			this.Name = "PLANTLeafEditorDialog";
			this.Text = "3D Studio Dana";
			this.EditPanel.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void LODList_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Clearing the list sets the index to -1, and nothing is loaded in that case.
			if ( LODList.SelectedIndex < 0 )
				return;
			// Widgets from the previously shown LOD are removed before the new LOD's samples are
			// added.
			World.Widgets.Clear();
			PLANTLeafLOD kLOD = (PLANTLeafLOD)m_kLeaf.LODS.Children[LODList.SelectedIndex];
			m_kEditMode.LOD = kLOD;
			ViewPanel.SetRenderObject(kLOD);
			foreach ( PLANTLeafSamplePoint kPoint in kLOD.Samples.Children ) 
				World.Widgets.Add(new PLANTLeafSamplePointWidget(kPoint));
			LODPropertyEditor.SelectedObject = kLOD;
			// Any sample selected earlier belongs to the old LOD, so the sample editor is emptied.
			SamplePropertyEditor.SelectedObject = null;

			World.RenderAllCameras();
		}

		private void AddLOD_Click(object sender, System.EventArgs e) {
			PLANTLeafLOD kNewLOD = new PLANTLeafLOD();
			// Each new LOD starts with one sample marked as the root sample.
			Leaf.AddLOD(kNewLOD);

			PLANTLeafSamplePoint kPoint = new PLANTLeafSamplePoint();
			kPoint.IsRootSample = true;
			kNewLOD.AddSample(kPoint);

			LODList.Items.Add("LOD " + (Leaf.LODS.Children.Count -1));
			// The new LOD is last. With two existing LODs it becomes "LOD 2" at index 2, and
			// selecting it loads it.
			LODList.SelectedIndex = Leaf.LODS.Children.Count - 1;
		}

		private void RemoveLOD_Click(object sender, System.EventArgs e) {
			// At least one LOD is kept, so selecting index 0 afterwards is always valid.
			if ( LODList.Items.Count > 1 ) {
				Leaf.LODS.Remove((IPropertyContained)Leaf.LODS.Children[LODList.SelectedIndex]);
				// The labels are rebuilt so numbering stays contiguous. Removing LOD 1 of three
				// leaves "LOD 0" and "LOD 1".
				LODList.Items.Clear();
				for ( int i = 0; i <  Leaf.LODS.Children.Count; i++ )
					LODList.Items.Add("LOD " + i);
				LODList.SelectedIndex = 0;
			}

		}

		private void LeafPropertyEditor_ObjectChanged(object sender, System.EventArgs e) {
			World.RenderAllCameras();
		}

		private void LODPropertyEditor_ObjectChanged(object sender, System.EventArgs e) {
			World.RenderAllCameras();
		}

		private void SamplePropertyEditor_ObjectChanged(object sender, System.EventArgs e) {
			World.RenderAllCameras();
		}
	}
}
