/*
 * Previews a camera around one object of the active document's world. The constructor ties a
 * TeslaViewPanel to that world, pushes a CutawayEditCameraMode onto it, and fills a sorted target
 * list with every world object. Choosing a target recentres the mode and parks the camera above
 * the object. Each check box flips one mode option. Every change asks the mode to refresh its
 * numbers, which come back through UpdateStatus. The world is read once, and the same reference is
 * used again on close to take the panel's camera away.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belief.Math3D;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Controls.Logic;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs.Logic
{
	/// <summary>
	/// Previews a cutaway camera around a target object of the active document and shows the
	/// distance and angles to type into the cutaway actions. It edits no mission data.
	/// </summary>
	public class CutawayEditDlg : System.Windows.Forms.Form
	{
		private GartaRa.Common.Controls.ViewPanel.TeslaViewPanel ViewPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox TargetCB;
		private System.Windows.Forms.CheckBox DropAndWatchCB;
		private System.Windows.Forms.CheckBox LockedViewCB;
		private System.Windows.Forms.Label StatusLabel;
		private System.Windows.Forms.Button ButtonClose;

		private GameWorld m_kWorld;
		private CutawayEditCameraMode m_kMode;

		private System.ComponentModel.Container components = null;

		public CutawayEditDlg()
		{
			InitializeComponent();

			// With no active document this line throws, so the dialog must only be built while a
			// document is open.
			m_kWorld = MainForm.ActiveSLEDDoc.World;
			ViewPanel.Init(m_kWorld);
			// The mode is given this dialog as the receiver of its UpdateStatus calls, and it must
			// be pushed before any target is chosen.
			m_kMode = new CutawayEditCameraMode(ViewPanel, this);
			ViewPanel.PushMode(m_kMode);

			foreach (GameObject kObject in m_kWorld)
			{
				TargetCB.Items.Add(kObject);
			}
			// Setting SelectedItem raises SelectedIndexChanged, which places the camera. If the
			// world's current selection is null, nothing is selected and the camera stays where
			// Init left it.
			TargetCB.SelectedItem = m_kWorld.CurrentSelectedObject;
		}

		/// <summary>
		/// Shows the numbers the camera mode reports: the distance, where the camera stands around
		/// the target, and, for a locked object view, where it looks.
		/// </summary>
		public void UpdateStatus(int iDistance, int iPlacementHoriz, int iPlacementVert, int iViewHoriz, int iViewVert)
		{
			StatusLabel.Text = "Distance: " + iDistance
				+ "\nPlacement horizontal: " + iPlacementHoriz
				+ "\nPlacement vertical: " + iPlacementVert
				+ "\nCamera horizontal: " + iViewHoriz
				+ "\nCamera vertical: " + iViewVert;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.ViewPanel = new GartaRa.Common.Controls.ViewPanel.TeslaViewPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.TargetCB = new System.Windows.Forms.ComboBox();
			this.DropAndWatchCB = new System.Windows.Forms.CheckBox();
			this.LockedViewCB = new System.Windows.Forms.CheckBox();
			this.StatusLabel = new System.Windows.Forms.Label();
			this.ButtonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ViewPanel
			// 
			this.ViewPanel.Location = new System.Drawing.Point(8, 8);
			this.ViewPanel.Name = "ViewPanel";
			this.ViewPanel.Size = new System.Drawing.Size(400, 300);
			this.ViewPanel.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(416, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Target:";
			// 
			// TargetCB
			// 
			this.TargetCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TargetCB.Location = new System.Drawing.Point(416, 24);
			this.TargetCB.Name = "TargetCB";
			this.TargetCB.Size = new System.Drawing.Size(176, 21);
			this.TargetCB.Sorted = true;
			this.TargetCB.TabIndex = 2;
			this.TargetCB.SelectedIndexChanged += new System.EventHandler(this.TargetCB_SelectedIndexChanged);
			// 
			// DropAndWatchCB
			// 
			this.DropAndWatchCB.Location = new System.Drawing.Point(416, 56);
			this.DropAndWatchCB.Name = "DropAndWatchCB";
			this.DropAndWatchCB.Size = new System.Drawing.Size(176, 24);
			this.DropAndWatchCB.TabIndex = 3;
			this.DropAndWatchCB.Text = "Drop and watch";
			this.DropAndWatchCB.CheckedChanged += new System.EventHandler(this.DropAndWatchCB_CheckedChanged);
			// 
			// LockedViewCB
			// 
			this.LockedViewCB.Location = new System.Drawing.Point(416, 80);
			this.LockedViewCB.Name = "LockedViewCB";
			this.LockedViewCB.Size = new System.Drawing.Size(176, 24);
			this.LockedViewCB.TabIndex = 4;
			this.LockedViewCB.Text = "Locked object view";
			this.LockedViewCB.CheckedChanged += new System.EventHandler(this.LockedViewCB_CheckedChanged);
			// 
			// StatusLabel
			// 
			this.StatusLabel.Location = new System.Drawing.Point(416, 112);
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(176, 96);
			this.StatusLabel.TabIndex = 5;
			// 
			// ButtonClose
			// 
			this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButtonClose.Location = new System.Drawing.Point(517, 285);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.TabIndex = 6;
			this.ButtonClose.Text = "Close";
			// 
			// CutawayEditDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonClose;
			this.ClientSize = new System.Drawing.Size(600, 316);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonClose,
																		  this.StatusLabel,
																		  this.LockedViewCB,
																		  this.DropAndWatchCB,
																		  this.TargetCB,
																		  this.label1,
																		  this.ViewPanel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CutawayEditDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Cutaway Camera";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Init gave the world a camera for this panel; it goes again with the dialog.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// The camera is taken out of the world's list before its remote object is deleted, and
			// both happen before the base close runs.
			m_kWorld.Cameras.Remove(ViewPanel.theCamera);
			m_kWorld.theClient.DeleteRemoteObject(ViewPanel.theCamera);
			base.OnClosed(e);
		}

		/// <summary>
		/// Angles are measured from the target's Z axis around the target's position. The camera
		/// starts above the target looking down, as zooming to an object does.
		/// </summary>
		private void TargetCB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The list holds only world objects, so the cast holds whenever an item is selected.
			GameObject kTarget = (GameObject)TargetCB.SelectedItem;
			m_kMode.Center = kTarget.Position;
			m_kMode.Forward = kTarget.Rotation.ZVector;
			m_kMode.Up = Vector3D.YAxis;

			TeslaCamera kCamera = ViewPanel.theCamera;
			Vector3D kPos = kTarget.Position;
			// For example, a target at (10, 0, 40) puts the camera at (10, 250, 40), 250 units up
			// the Y axis.
			kPos.y += 250;
			kCamera.Position = kPos;
			// Direction, right and up are all set before Update applies them as one frame.
			kCamera.Direction = Vector3D.NegYAxis;
			kCamera.Right = Vector3D.XAxis;
			kCamera.Up = Vector3D.ZAxis;
			kCamera.Update();

			// The status is refreshed before the repaint so the label matches the new centre.
			m_kMode.UpdateStatusBar();
			ViewPanel.Refresh();
		}

		private void DropAndWatchCB_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each option change reports fresh numbers at once, without waiting for the camera to
			// move.
			m_kMode.DropandWatch = DropAndWatchCB.Checked;
			m_kMode.UpdateStatusBar();
		}

		private void LockedViewCB_CheckedChanged(object sender, System.EventArgs e)
		{
			m_kMode.LockedObjectView = LockedViewCB.Checked;
			m_kMode.UpdateStatusBar();
		}
	}
}
