/*
 * Edits an IntRange in a borderless form that does not show in the taskbar, using the same two
 * layouts as the float editor. With a Clamp, the track bars span the clamp bounds themselves and
 * read-only text boxes show the values. Without one, two whole-number spins are used. Handlers
 * write directly into the owned m_kRange, which the Range getter returns. The bar handlers call
 * each other so Min never passes Max.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Summary description for IntRangeControl.
	/// </summary>
	public class IntRangeControl : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TrackBar MinBar;
		private System.Windows.Forms.TrackBar MaxBar;
		private System.Windows.Forms.NumericUpDown MinSpin;
		private System.Windows.Forms.NumericUpDown MaxSpin;
		private System.Windows.Forms.TextBox MinTextBox;
		private System.Windows.Forms.TextBox MaxTextBox;
		private float m_fStep;
        private System.ComponentModel.Container components = null;
		private IntRange m_kRange = new IntRange();

		/// <summary>
		/// Constructor
		/// </summary>
		public IntRangeControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.label1 = new System.Windows.Forms.Label();
            this.MinBar = new System.Windows.Forms.TrackBar();
            this.MaxBar = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this.MinSpin = new System.Windows.Forms.NumericUpDown();
            this.MaxSpin = new System.Windows.Forms.NumericUpDown();
            this.MinTextBox = new System.Windows.Forms.TextBox();
            this.MaxTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.MinBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MinSpin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxSpin)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Min:";
            // 
            // MinBar
            // 
            this.MinBar.Location = new System.Drawing.Point(88, 0);
            this.MinBar.Maximum = 100;
            this.MinBar.Name = "MinBar";
            this.MinBar.Size = new System.Drawing.Size(88, 42);
            this.MinBar.TabIndex = 1;
            this.MinBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.MinBar.Scroll += new System.EventHandler(this.MinBar_Scroll);
            // 
            // MaxBar
            // 
            this.MaxBar.Location = new System.Drawing.Point(88, 32);
            this.MaxBar.Maximum = 100;
            this.MaxBar.Name = "MaxBar";
            this.MaxBar.Size = new System.Drawing.Size(88, 42);
            this.MaxBar.TabIndex = 3;
            this.MaxBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.MaxBar.Scroll += new System.EventHandler(this.MaxBar_Scroll);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "Max:";
            // 
            // MinSpin
            // 
            this.MinSpin.Location = new System.Drawing.Point(32, 0);
            this.MinSpin.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.MinSpin.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.MinSpin.Name = "MinSpin";
            this.MinSpin.TabIndex = 4;
            this.MinSpin.ValueChanged += new System.EventHandler(this.MinSpin_ValueChanged);
            // 
            // MaxSpin
            // 
            this.MaxSpin.Location = new System.Drawing.Point(32, 40);
            this.MaxSpin.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.MaxSpin.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.MaxSpin.Name = "MaxSpin";
            this.MaxSpin.TabIndex = 5;
            this.MaxSpin.ValueChanged += new System.EventHandler(this.MaxSpin_ValueChanged);
            // 
            // MinTextBox
            // 
            this.MinTextBox.Location = new System.Drawing.Point(32, 0);
            this.MinTextBox.Name = "MinTextBox";
            this.MinTextBox.ReadOnly = true;
            this.MinTextBox.Size = new System.Drawing.Size(56, 20);
            this.MinTextBox.TabIndex = 7;
            this.MinTextBox.Text = "";
            this.MinTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // MaxTextBox
            // 
            this.MaxTextBox.Location = new System.Drawing.Point(32, 40);
            this.MaxTextBox.Name = "MaxTextBox";
            this.MaxTextBox.ReadOnly = true;
            this.MaxTextBox.Size = new System.Drawing.Size(56, 20);
            this.MaxTextBox.TabIndex = 8;
            this.MaxTextBox.Text = "";
            this.MaxTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // IntRangeControl
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ClientSize = new System.Drawing.Size(176, 64);
            this.Controls.Add(this.MaxTextBox);
            this.Controls.Add(this.MinTextBox);
            this.Controls.Add(this.MaxSpin);
            this.Controls.Add(this.MinSpin);
            this.Controls.Add(this.MaxBar);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.MinBar);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "IntRangeControl";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ((System.ComponentModel.ISupportInitialize)(this.MinBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MinSpin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxSpin)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public IntRange Range
		{
			get
			{
				return m_kRange;
			}
			set
			{
				// Fields are copied into the owned range, so the getter keeps returning the same
				// object.
				m_kRange.Clamp = value.Clamp;
				m_kRange.Max = value.Max;
				m_kRange.Min = value.Min;

				if( m_kRange.Clamp != null )
				{
					this.MinSpin.Visible = false;
					this.MaxSpin.Visible = false;

					// The bars take the clamp bounds directly, so bar position equals the value
					// and no step is needed. Bounds are set before Value because TrackBar throws
					// when Value lies outside Minimum to Maximum, so Min and Max must be inside
					// the clamp.
					this.MaxBar.Minimum = this.MinBar.Minimum = m_kRange.Clamp.Min;
					this.MaxBar.Maximum = this.MinBar.Maximum = m_kRange.Clamp.Max;
					// Min is set before Max with no ordering check, so a Min above Max shows
					// unordered bars until one is dragged.
					this.MinBar.Value = m_kRange.Min;
					this.MaxBar.Value = m_kRange.Max;
					this.MinTextBox.Text = m_kRange.Min.ToString();
					this.MaxTextBox.Text = m_kRange.Max.ToString();
				}
				else
				{
					this.MinBar.Visible = false;
					this.MaxBar.Visible = false;
					this.MinTextBox.Visible = false;
					this.MaxTextBox.Visible = false;
					
					// The spins have no decimal places and accept -1,000,000 to 1,000,000; other
					// values make NumericUpDown throw.
					this.MinSpin.Value = m_kRange.Min;
					this.MaxSpin.Value = m_kRange.Max;
				}
			}
		}

		private void MinBar_Scroll(object sender, System.EventArgs e)
		{
			// Dragging Min past Max pushes the Max bar along, so the bars stay ordered.
			if( this.MinBar.Value > this.MaxBar.Value )
			{
				this.MaxBar.Value = this.MinBar.Value;
				// The Max handler copies the new position into m_kRange.Max and its text; because
				// the bars are now equal, it does not call back.
				MaxBar_Scroll(sender, e);
			}

			// Bar positions are the values themselves, so no step scaling is needed.
			m_kRange.Min = this.MinBar.Value;
			this.MinTextBox.Text = m_kRange.Min.ToString();
		}

		private void MaxBar_Scroll(object sender, System.EventArgs e)
		{
			// Mirror of MinBar_Scroll: when Max is dragged below Min, the Min bar is pulled down
			// and Min is updated.
			if( this.MaxBar.Value < this.MinBar.Value )
			{
				this.MinBar.Value = this.MaxBar.Value;
				MinBar_Scroll(sender, e);
			}
			
			m_kRange.Max = this.MaxBar.Value;
			this.MaxTextBox.Text = m_kRange.Max.ToString();
		}

		private void MinSpin_ValueChanged(object sender, System.EventArgs e)
		{
			// The spins show no decimal places; the cast to int truncates any fraction, and no
			// ordering against Max is checked.
			m_kRange.Min = (int)this.MinSpin.Value;
		}

		private void MaxSpin_ValueChanged(object sender, System.EventArgs e)
		{
			m_kRange.Max = (int)this.MaxSpin.Value;
		}
	}
}
