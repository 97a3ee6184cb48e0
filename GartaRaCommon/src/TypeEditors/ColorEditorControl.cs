/*
 * A user control with a '...' button docked left that opens a color dialog, and a numeric box
 * docked right that holds alpha from 0 to 255. EditColor's RGB is shown as the control's
 * background and its alpha sits in the numeric box; changing either one updates the stored color.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace GartaRa.Common.TypeEditors
{
    public class ColorEditorControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Button ColorLaunchButton;
        private System.Windows.Forms.NumericUpDown m_kAlphaScale;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		public ColorEditorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			ColorLaunchButton.BackColor = SystemColors.Control;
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



        private void InitializeComponent()
        {
			this.ColorLaunchButton = new System.Windows.Forms.Button();
            this.AlphaScale = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.AlphaScale)).BeginInit();

            this.SuspendLayout();
			// 
			// ColorLaunchButton
			// 
            this.ColorLaunchButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.ColorLaunchButton.Name = "ColorLaunchButton";
            this.ColorLaunchButton.Size = new System.Drawing.Size(24, 24);
			this.ColorLaunchButton.TabIndex = 0;
			this.ColorLaunchButton.Text = "...";
            this.ColorLaunchButton.Click += new System.EventHandler(this.ColorLaunchButton_Click);
            // 
            // AlphaScale
            // 
            this.AlphaScale.Dock = System.Windows.Forms.DockStyle.Right;
            this.AlphaScale.Location = new System.Drawing.Point(112, 0);
            this.AlphaScale.Maximum = new decimal(new int[] {
                                                                255,
                                                                0,
                                                                0,
                                                                0});
            this.AlphaScale.Name = "AlphaScale";
            this.AlphaScale.Size = new System.Drawing.Size(48, 20);
            this.AlphaScale.TabIndex = 1;
            this.AlphaScale.Value = new decimal(new int[] {
                                                              255,
                                                              0,
                                                              0,
                                                              0});
            this.AlphaScale.ValueChanged += new System.EventHandler(this.AlphaScale_ValueChanged);
            // 
            // ColorEditorControl
            // 
			this.Controls.AddRange( new Control[] {this.AlphaScale, this.ColorLaunchButton } );
			this.Name = "ColorEditorControl";
			this.Size = new System.Drawing.Size(160, 24);

			((System.ComponentModel.ISupportInitialize)(this.AlphaScale)).EndInit();
			
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Shared by every instance, so each new dialog opens on the color last picked in any
        /// editor; it starts as white.
        /// </summary>
        private static Color m_kLastColor = Color.White;

		public Color EditColor
		{
			set
			{
				m_kEditColor = value;
				// The background is drawn opaque from RGB only. m_kEditColor is assigned before
				// AlphaScale.Value because that assignment can raise ValueChanged, which rebuilds
				// the color from the new alpha and the already stored RGB.
				this.BackColor = Color.FromArgb( value.R, value.G, value.B);
				AlphaScale.Value = value.A;
			}

			get
			{
				return m_kEditColor;
			}
		}


		public NumericUpDown AlphaScale
		{
			get { return m_kAlphaScale; }
			set { m_kAlphaScale = value; }
		}

		public Button Button
		{
			get
			{
				return ColorLaunchButton;
			}
		}

		private Color m_kEditColor;

		private void ColorLaunchButton_Click( object sender, System.EventArgs e)
		{
			ColorDialog dialog = new ColorDialog();

			dialog.Color = m_kLastColor;

			if ( dialog.ShowDialog( this ) == DialogResult.OK )
			{
				// Keeps the current alpha and takes only RGB from the dialog, e.g. alpha 128 with
				// a pick of pure red gives ARGB (128, 255, 0, 0).
				this.EditColor =Color.FromArgb(m_kEditColor.A,dialog.Color);
                m_kLastColor = this.EditColor;
			}
		}

		// EVENT HANDLERS
		private void AlphaScale_ValueChanged(object sender, System.EventArgs e)
		{
            m_kEditColor = Color.FromArgb((int)this.AlphaScale.Value, m_kEditColor.R, m_kEditColor.G, m_kEditColor.B);
		}

	}
}
