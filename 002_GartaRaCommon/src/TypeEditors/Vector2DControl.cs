using System.Windows.Forms;

using Belief.Math3D;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Pop-up form with one text box per axis, used by Vector2DEditor and Vector2DBoundEditor.
	/// </summary>
	public class Vector2DControl : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelX;
		private System.Windows.Forms.Label labelY;
		public System.Windows.Forms.TextBox TextX;
		public System.Windows.Forms.TextBox TextY;

		/// <summary>
		/// Constructor
		/// </summary>
		public Vector2DControl()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelX = new System.Windows.Forms.Label();
			this.labelY = new System.Windows.Forms.Label();
			this.TextX = new System.Windows.Forms.TextBox();
			this.TextY = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelX
			// 
			this.labelX.Location = new System.Drawing.Point(0, 3);
			this.labelX.Name = "labelX";
			this.labelX.Size = new System.Drawing.Size(16, 20);
			this.labelX.Text = "X:";
			// 
			// TextX
			// 
			this.TextX.Location = new System.Drawing.Point(16, 0);
			this.TextX.Name = "TextX";
			this.TextX.Size = new System.Drawing.Size(64, 20);
			this.TextX.TabIndex = 0;
			this.TextX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// labelY
			// 
			this.labelY.Location = new System.Drawing.Point(0, 27);
			this.labelY.Name = "labelY";
			this.labelY.Size = new System.Drawing.Size(16, 20);
			this.labelY.Text = "Y:";
			// 
			// TextY
			// 
			this.TextY.Location = new System.Drawing.Point(16, 24);
			this.TextY.Name = "TextY";
			this.TextY.Size = new System.Drawing.Size(64, 20);
			this.TextY.TabIndex = 1;
			this.TextY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// Vector2DControl
			// 
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(80, 44);
			this.Controls.Add(this.TextY);
			this.Controls.Add(this.labelY);
			this.Controls.Add(this.TextX);
			this.Controls.Add(this.labelX);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Vector2DControl";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reads the two boxes as floats, so each must hold a number when the value is taken.
		/// </summary>
		public Vector2D Value
		{
			get
			{
				return new Vector2D( float.Parse( TextX.Text ), float.Parse( TextY.Text ) );
			}
			set
			{
				TextX.Text = value.x.ToString();
				TextY.Text = value.y.ToString();
			}
		}
	}
}
