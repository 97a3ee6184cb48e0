/*
 * Fills four text boxes from the document's mission bounds and writes them back. The constructor
 * subscribes to the bounds-updated event and then calls the handler once directly, so the boxes
 * are filled before any event fires; OnClosed removes that subscription. Apply parses the boxes
 * into a rectangle and sets it on the properties object. The drag buttons never change the bounds
 * themselves: they push an edit mode onto the view's panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Controls;

namespace GartaRa.Tools.SLED.Dialogs.Environment
{
	/// <summary>
	/// Sets the mission bounds of the view's document, either by typing the corners (world x and
	/// z) or by dragging a corner in the view. The boxes follow every change of the bounds.
	/// </summary>
	public class MissionBoundaries : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox X1TB;
		private System.Windows.Forms.TextBox Z1TB;
		private System.Windows.Forms.TextBox X2TB;
		private System.Windows.Forms.TextBox Z2TB;
		private System.Windows.Forms.Button ButtonDragTL;
		private System.Windows.Forms.Button ButtonDragBR;
		private System.Windows.Forms.Button ButtonApply;
		private System.Windows.Forms.Button ButtonClose;

		/// <summary>
		/// Supplies the panel that receives the drag modes and the refresh after Apply.
		/// </summary>
		private PlacementView m_kView;
		/// <summary>
		/// Read once from the view's document; OnClosed unsubscribes from this same object, so
		/// replacing it while the form is open would leave the first handler attached.
		/// </summary>
		private MissionProperties m_kProperties;

		private System.ComponentModel.Container components = null;

		public MissionBoundaries(PlacementView kView)
		{
			InitializeComponent();

			m_kView = kView;
			m_kProperties = kView.Document.MissionProperties;
			m_kProperties.MissionBoundsUpdated += new EventHandler(HandleMissionBoundsUpdated);
			// The handler ignores both arguments, so passing null here just fills the boxes with
			// the current bounds.
			HandleMissionBoundsUpdated(null, null);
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.X1TB = new System.Windows.Forms.TextBox();
			this.Z1TB = new System.Windows.Forms.TextBox();
			this.X2TB = new System.Windows.Forms.TextBox();
			this.Z2TB = new System.Windows.Forms.TextBox();
			this.ButtonDragTL = new System.Windows.Forms.Button();
			this.ButtonDragBR = new System.Windows.Forms.Button();
			this.ButtonApply = new System.Windows.Forms.Button();
			this.ButtonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(24, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "X1:";
			// 
			// X1TB
			// 
			this.X1TB.Location = new System.Drawing.Point(32, 8);
			this.X1TB.Name = "X1TB";
			this.X1TB.Size = new System.Drawing.Size(72, 20);
			this.X1TB.TabIndex = 1;
			this.X1TB.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(112, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Z1:";
			// 
			// Z1TB
			// 
			this.Z1TB.Location = new System.Drawing.Point(136, 8);
			this.Z1TB.Name = "Z1TB";
			this.Z1TB.Size = new System.Drawing.Size(72, 20);
			this.Z1TB.TabIndex = 3;
			this.Z1TB.Text = "";
			// 
			// ButtonDragTL
			// 
			this.ButtonDragTL.Location = new System.Drawing.Point(216, 8);
			this.ButtonDragTL.Name = "ButtonDragTL";
			this.ButtonDragTL.Size = new System.Drawing.Size(120, 23);
			this.ButtonDragTL.TabIndex = 4;
			this.ButtonDragTL.Text = "Drag top-left";
			this.ButtonDragTL.Click += new System.EventHandler(this.ButtonDragTL_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(24, 20);
			this.label3.TabIndex = 5;
			this.label3.Text = "X2:";
			// 
			// X2TB
			// 
			this.X2TB.Location = new System.Drawing.Point(32, 40);
			this.X2TB.Name = "X2TB";
			this.X2TB.Size = new System.Drawing.Size(72, 20);
			this.X2TB.TabIndex = 6;
			this.X2TB.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(112, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 20);
			this.label4.TabIndex = 7;
			this.label4.Text = "Z2:";
			// 
			// Z2TB
			// 
			this.Z2TB.Location = new System.Drawing.Point(136, 40);
			this.Z2TB.Name = "Z2TB";
			this.Z2TB.Size = new System.Drawing.Size(72, 20);
			this.Z2TB.TabIndex = 8;
			this.Z2TB.Text = "";
			// 
			// ButtonDragBR
			// 
			this.ButtonDragBR.Location = new System.Drawing.Point(216, 40);
			this.ButtonDragBR.Name = "ButtonDragBR";
			this.ButtonDragBR.Size = new System.Drawing.Size(120, 23);
			this.ButtonDragBR.TabIndex = 9;
			this.ButtonDragBR.Text = "Drag bottom-right";
			this.ButtonDragBR.Click += new System.EventHandler(this.ButtonDragBR_Click);
			// 
			// ButtonApply
			// 
			this.ButtonApply.Location = new System.Drawing.Point(176, 72);
			this.ButtonApply.Name = "ButtonApply";
			this.ButtonApply.TabIndex = 10;
			this.ButtonApply.Text = "Apply";
			this.ButtonApply.Click += new System.EventHandler(this.ButtonApply_Click);
			// 
			// ButtonClose
			// 
			this.ButtonClose.Location = new System.Drawing.Point(261, 72);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.TabIndex = 11;
			this.ButtonClose.Text = "Close";
			this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
			// 
			// MissionBoundaries
			// 
			this.AcceptButton = this.ButtonApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonClose;
			this.ClientSize = new System.Drawing.Size(344, 103);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonClose,
																		  this.ButtonApply,
																		  this.ButtonDragBR,
																		  this.Z2TB,
																		  this.label4,
																		  this.X2TB,
																		  this.label3,
																		  this.ButtonDragTL,
																		  this.Z1TB,
																		  this.label2,
																		  this.X1TB,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MissionBoundaries";
			this.ShowInTaskbar = false;
			this.Text = "Mission Boundaries";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Every click makes a new instance, so each one lets go of the bounds event on closing.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// A new delegate over the same instance and method compares equal to the one added in
			// the constructor, so this removes it.
			m_kProperties.MissionBoundsUpdated -= new EventHandler(HandleMissionBoundsUpdated);
			base.OnClosed(e);
		}

		private void HandleMissionBoundsUpdated(object sender, EventArgs e)
		{
			RectangleF rBounds = m_kProperties.MissionBounds;
			// Left and Top give X1 and Z1; Right and Bottom are derived, so bounds at x 10 with
			// width 30 show 40 in X2.
			X1TB.Text = rBounds.Left.ToString();
			Z1TB.Text = rBounds.Top.ToString();
			X2TB.Text = rBounds.Right.ToString();
			Z2TB.Text = rBounds.Bottom.ToString();
		}

		/// <summary>
		/// The corner follows the ground point under the mouse until a left click in the view.
		/// </summary>
		private void ButtonDragTL_Click(object sender, System.EventArgs e)
		{
			m_kView.TeslaViewPanelSLED.PushMode(new BoundaryEditMode(m_kView.TeslaViewPanelSLED, BoundaryEditMode.BoundaryCorner.TL));
		}

		private void ButtonDragBR_Click(object sender, System.EventArgs e)
		{
			// Same as the top-left drag but for the opposite corner; the mode goes on top of
			// whatever mode the panel already has.
			m_kView.TeslaViewPanelSLED.PushMode(new BoundaryEditMode(m_kView.TeslaViewPanelSLED, BoundaryEditMode.BoundaryCorner.BR));
		}

		private void ButtonApply_Click(object sender, System.EventArgs e)
		{
			try
			{
				// FromLTRB stores right minus left as the width, so X1 10 and X2 40 give width 30;
				// parsing uses the current culture's number format.
				m_kProperties.MissionBounds = RectangleF.FromLTRB(float.Parse(X1TB.Text), float.Parse(Z1TB.Text),
					float.Parse(X2TB.Text), float.Parse(Z2TB.Text));
			}
			catch (FormatException) { MessageBox.Show(this, "Please provide valid numbers.", "Error"); return; }

			// Reached only after the set succeeds; an empty or non-numeric box throws
			// FormatException above, which leaves the bounds unchanged and skips this redraw.
			m_kView.TeslaViewPanelSLED.Refresh();
		}

		private void ButtonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
