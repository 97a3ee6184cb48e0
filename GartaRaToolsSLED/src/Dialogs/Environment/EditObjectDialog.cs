/*
 * CurrentObject copies a GameObject's position and its rotation into six text boxes, with the
 * rotation split into X, Y and Z angles and shown in degrees. Apply parses all six, turns the
 * angles back into radians and rebuilds the rotation matrix. It then writes position and rotation
 * into the object, calls Update and refreshes the active view. Nothing is written until Apply, and
 * both Close and the window's close box only hide the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belief.Math3D;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs.Environment
{
	/// <summary>
	/// Modeless editor for one object's position and its rotation as X, Y and Z angles in degrees.
	/// The view keeps one instance, so closing only hides it.
	/// </summary>
	public class EditObjectDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelX;
		private System.Windows.Forms.Label labelY;
		private System.Windows.Forms.Label labelZ;
		private System.Windows.Forms.Label labelPosition;
		private System.Windows.Forms.Label labelRotation;
		private System.Windows.Forms.TextBox PosXTB;
		private System.Windows.Forms.TextBox PosYTB;
		private System.Windows.Forms.TextBox PosZTB;
		private System.Windows.Forms.TextBox RotXTB;
		private System.Windows.Forms.TextBox RotYTB;
		private System.Windows.Forms.TextBox RotZTB;
		private System.Windows.Forms.Button ButtonApply;
		private System.Windows.Forms.Button ButtonClose;

		private GameObject m_kObject;

		private System.ComponentModel.Container components = null;

		public EditObjectDialog()
		{
			InitializeComponent();
		}

		public GameObject CurrentObject
		{
			set
			{
				m_kObject = value;
				// Needs a non-null object; its name becomes the window title.
				Text = m_kObject.Name;

				Vector3D kPos = m_kObject.Position;
				PosXTB.Text = kPos.x.ToString();
				PosYTB.Text = kPos.y.ToString();
				PosZTB.Text = kPos.z.ToString();

				float fX, fY, fZ;
				// The angles come back in radians and are shown in degrees, so a quarter turn
				// reads as 90.
				m_kObject.Rotation.ToXYZAngles(out fX, out fY, out fZ);
				RotXTB.Text = ((float)Math3D.RadToDeg(fX)).ToString();
				RotYTB.Text = ((float)Math3D.RadToDeg(fY)).ToString();
				RotZTB.Text = ((float)Math3D.RadToDeg(fZ)).ToString();
			}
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
			this.labelX = new System.Windows.Forms.Label();
			this.labelY = new System.Windows.Forms.Label();
			this.labelZ = new System.Windows.Forms.Label();
			this.labelPosition = new System.Windows.Forms.Label();
			this.labelRotation = new System.Windows.Forms.Label();
			this.PosXTB = new System.Windows.Forms.TextBox();
			this.PosYTB = new System.Windows.Forms.TextBox();
			this.PosZTB = new System.Windows.Forms.TextBox();
			this.RotXTB = new System.Windows.Forms.TextBox();
			this.RotYTB = new System.Windows.Forms.TextBox();
			this.RotZTB = new System.Windows.Forms.TextBox();
			this.ButtonApply = new System.Windows.Forms.Button();
			this.ButtonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelX
			// 
			this.labelX.Location = new System.Drawing.Point(72, 8);
			this.labelX.Name = "labelX";
			this.labelX.Size = new System.Drawing.Size(72, 16);
			this.labelX.TabIndex = 0;
			this.labelX.Text = "X";
			this.labelX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelY
			// 
			this.labelY.Location = new System.Drawing.Point(152, 8);
			this.labelY.Name = "labelY";
			this.labelY.Size = new System.Drawing.Size(72, 16);
			this.labelY.TabIndex = 1;
			this.labelY.Text = "Y";
			this.labelY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelZ
			// 
			this.labelZ.Location = new System.Drawing.Point(232, 8);
			this.labelZ.Name = "labelZ";
			this.labelZ.Size = new System.Drawing.Size(72, 16);
			this.labelZ.TabIndex = 2;
			this.labelZ.Text = "Z";
			this.labelZ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelPosition
			// 
			this.labelPosition.Location = new System.Drawing.Point(8, 32);
			this.labelPosition.Name = "labelPosition";
			this.labelPosition.Size = new System.Drawing.Size(64, 20);
			this.labelPosition.TabIndex = 3;
			this.labelPosition.Text = "Position:";
			// 
			// labelRotation
			// 
			this.labelRotation.Location = new System.Drawing.Point(8, 64);
			this.labelRotation.Name = "labelRotation";
			this.labelRotation.Size = new System.Drawing.Size(64, 20);
			this.labelRotation.TabIndex = 7;
			this.labelRotation.Text = "Rotation:";
			// 
			// PosXTB
			// 
			this.PosXTB.Location = new System.Drawing.Point(72, 32);
			this.PosXTB.Name = "PosXTB";
			this.PosXTB.Size = new System.Drawing.Size(72, 20);
			this.PosXTB.TabIndex = 4;
			this.PosXTB.Text = "";
			// 
			// PosYTB
			// 
			this.PosYTB.Location = new System.Drawing.Point(152, 32);
			this.PosYTB.Name = "PosYTB";
			this.PosYTB.Size = new System.Drawing.Size(72, 20);
			this.PosYTB.TabIndex = 5;
			this.PosYTB.Text = "";
			// 
			// PosZTB
			// 
			this.PosZTB.Location = new System.Drawing.Point(232, 32);
			this.PosZTB.Name = "PosZTB";
			this.PosZTB.Size = new System.Drawing.Size(72, 20);
			this.PosZTB.TabIndex = 6;
			this.PosZTB.Text = "";
			// 
			// RotXTB
			// 
			this.RotXTB.Location = new System.Drawing.Point(72, 64);
			this.RotXTB.Name = "RotXTB";
			this.RotXTB.Size = new System.Drawing.Size(72, 20);
			this.RotXTB.TabIndex = 8;
			this.RotXTB.Text = "";
			// 
			// RotYTB
			// 
			this.RotYTB.Location = new System.Drawing.Point(152, 64);
			this.RotYTB.Name = "RotYTB";
			this.RotYTB.Size = new System.Drawing.Size(72, 20);
			this.RotYTB.TabIndex = 9;
			this.RotYTB.Text = "";
			// 
			// RotZTB
			// 
			this.RotZTB.Location = new System.Drawing.Point(232, 64);
			this.RotZTB.Name = "RotZTB";
			this.RotZTB.Size = new System.Drawing.Size(72, 20);
			this.RotZTB.TabIndex = 10;
			this.RotZTB.Text = "";
			// 
			// ButtonApply
			// 
			this.ButtonApply.Location = new System.Drawing.Point(144, 96);
			this.ButtonApply.Name = "ButtonApply";
			this.ButtonApply.TabIndex = 11;
			this.ButtonApply.Text = "Apply";
			this.ButtonApply.Click += new System.EventHandler(this.ButtonApply_Click);
			// 
			// ButtonClose
			// 
			this.ButtonClose.Location = new System.Drawing.Point(229, 96);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.TabIndex = 12;
			this.ButtonClose.Text = "Close";
			this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
			// 
			// EditObjectDialog
			// 
			this.AcceptButton = this.ButtonApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 127);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonClose,
																		  this.ButtonApply,
																		  this.RotZTB,
																		  this.RotYTB,
																		  this.RotXTB,
																		  this.labelRotation,
																		  this.PosZTB,
																		  this.PosYTB,
																		  this.PosXTB,
																		  this.labelPosition,
																		  this.labelZ,
																		  this.labelY,
																		  this.labelX});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "EditObjectDialog";
			this.ShowInTaskbar = false;
			this.Text = "Edit Object";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Closing hides the form, because the view shows this same instance again.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Cancelling keeps the form and its controls alive for the next CurrentObject.
			e.Cancel = true;
			Hide();
		}

		private void ButtonClose_Click(object sender, System.EventArgs e)
		{
			Hide();
		}

		/// <summary>
		/// The rotation is rebuilt as Rx * Ry * Rz, the order ToXYZAngles takes apart, so unchanged
		/// angles give back the same rotation. A locked object ignores both setters.
		/// </summary>
		private void ButtonApply_Click(object sender, System.EventArgs e)
		{
			Vector3D kPos;
			float fX, fY, fZ;
			try
			{
				// All six boxes are parsed before anything is written, so one bad entry, such as
				// an empty box, shows the message and leaves the object unchanged.
				kPos = new Vector3D(float.Parse(PosXTB.Text), float.Parse(PosYTB.Text), float.Parse(PosZTB.Text));
				fX = (float)Math3D.DegToRad(float.Parse(RotXTB.Text));
				fY = (float)Math3D.DegToRad(float.Parse(RotYTB.Text));
				fZ = (float)Math3D.DegToRad(float.Parse(RotZTB.Text));
			}
			catch (FormatException) { MessageBox.Show(this, "Please provide valid numbers.", "Error"); return; }

			// One quaternion serves all three axes; each rotation matrix is taken from it before
			// the next FromAngleAxis call.
			Quaternion q = Quaternion.CreateQuaternion();
			q.FromAngleAxis(fX, Vector3D.XAxis);
			Matrix kRotation = q.ToRotationMatrix();
			q.FromAngleAxis(fY, Vector3D.YAxis);
			kRotation.Multiply(q.ToRotationMatrix());
			q.FromAngleAxis(fZ, Vector3D.ZAxis);
			kRotation.Multiply(q.ToRotationMatrix());

			m_kObject.Position = kPos;
			m_kObject.Rotation = kRotation;
			// Update follows both setters, and the view refresh comes last so it draws the new
			// placement.
			m_kObject.Update();
			MainForm.RefreshActiveView();
		}
	}
}
