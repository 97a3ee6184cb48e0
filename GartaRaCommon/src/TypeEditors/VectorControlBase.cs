using System.Windows.Forms;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Base of the pop-up forms with one labelled text box per axis, Vector2DControl and
	/// Vector3DControl. The axes are laid out top to bottom and the form is sized to fit them.
	/// </summary>
	public class VectorControlBase : System.Windows.Forms.Form
	{
		private const string AxisNames = "XYZ";

		public System.Windows.Forms.TextBox TextX;
		public System.Windows.Forms.TextBox TextY;

		/// <summary>
		/// The text box of each axis, top to bottom.
		/// </summary>
		protected System.Windows.Forms.TextBox[] m_kTextBoxes;

		/// <summary>
		/// Lays out the first iAxes of X, Y and Z.
		/// </summary>
		protected VectorControlBase(int iAxes)
		{
			InitializeComponent(iAxes);
			TextX = m_kTextBoxes[0];
			TextY = m_kTextBoxes[1];
		}

		#region Windows Form Designer generated code
		private void InitializeComponent(int iAxes)
		{
			System.Windows.Forms.Label[] kLabels = new System.Windows.Forms.Label[iAxes];
			m_kTextBoxes = new System.Windows.Forms.TextBox[iAxes];
			this.SuspendLayout();
			for (int i = 0; i < iAxes; i++)
			{
				kLabels[i] = new System.Windows.Forms.Label();
				m_kTextBoxes[i] = new System.Windows.Forms.TextBox();
				// 
				// label of the axis
				// 
				kLabels[i].Location = new System.Drawing.Point(0, 24 * i + 3);
				kLabels[i].Name = "label" + AxisNames[i];
				kLabels[i].Size = new System.Drawing.Size(16, 20);
				kLabels[i].Text = AxisNames[i] + ":";
				// 
				// text box of the axis
				// 
				m_kTextBoxes[i].Location = new System.Drawing.Point(16, 24 * i);
				m_kTextBoxes[i].Name = "Text" + AxisNames[i];
				m_kTextBoxes[i].Size = new System.Drawing.Size(64, 20);
				m_kTextBoxes[i].TabIndex = i;
				m_kTextBoxes[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			}
			// 
			// VectorControlBase
			// 
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ClientSize = new System.Drawing.Size(80, 24 * iAxes - 4);
			// From the last axis up, as the designer adds them.
			for (int i = iAxes - 1; i >= 0; i--)
			{
				this.Controls.Add(m_kTextBoxes[i]);
				this.Controls.Add(kLabels[i]);
			}
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
