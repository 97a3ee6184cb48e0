/*
 * Edits a FloatRange in a borderless form that does not show in the taskbar. Assigning Range
 * chooses one of two layouts. With a Clamp, two 0–100 track bars and read-only text boxes are
 * shown. Without one, two spins with two decimal places are used. Every handler writes straight
 * into the same m_kRange, so callers read edits back through the Range getter. The bar handlers
 * call each other to keep Min at or below Max, and they rely on the m_fStep and Clamp left by the
 * last clamped assignment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Summary description for FloatRangeControl.
	/// </summary>
	public class FloatRangeControl : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TrackBar MinBar;
		private System.Windows.Forms.TrackBar MaxBar;
		private System.Windows.Forms.NumericUpDown MinSpin;
		private System.Windows.Forms.NumericUpDown MaxSpin;
		private System.Windows.Forms.TextBox MinTextBox;
		private System.Windows.Forms.TextBox MaxTextBox;
		/// <summary>
		/// Value covered by one bar position; only the Range setter's clamp branch sets it, and the
		/// scroll handlers multiply by it to turn a position back into a value.
		/// </summary>
		private float m_fStep;
        private System.ComponentModel.Container components = null;
		private FloatRange m_kRange = new FloatRange();

		/// <summary>
		/// Constructor
		/// </summary>
		public FloatRangeControl()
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
            this.MinSpin.DecimalPlaces = 2;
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
            this.MaxSpin.DecimalPlaces = 2;
            this.MaxSpin.Location = new System.Drawing.Point(32, 32);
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
            this.MinTextBox.TabIndex = 6;
            this.MinTextBox.Text = "";
            this.MinTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // MaxTextBox
            // 
            this.MaxTextBox.Location = new System.Drawing.Point(32, 32);
            this.MaxTextBox.Name = "MaxTextBox";
            this.MaxTextBox.ReadOnly = true;
            this.MaxTextBox.Size = new System.Drawing.Size(56, 20);
            this.MaxTextBox.TabIndex = 7;
            this.MaxTextBox.Text = "";
            this.MaxTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // FloatRangeControl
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
            this.Name = "FloatRangeControl";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ((System.ComponentModel.ISupportInitialize)(this.MinBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MinSpin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxSpin)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public FloatRange Range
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

					// The bars run from 0 to 100, so one bar step is a hundredth of the clamp
					// span. For a clamp of 2 to 12 the step is 0.1, and a Min of 4.5 sits at bar
					// position 25; the int cast drops any remainder.
					m_fStep = (m_kRange.Clamp.Max - m_kRange.Clamp.Min) / 100.0f;
					// TrackBar throws when Value lies outside 0 to 100, so Min and Max must sit
					// within the clamp bounds.
					this.MinBar.Value = (int)((m_kRange.Min - m_kRange.Clamp.Min) / m_fStep);
					this.MinTextBox.Text = m_kRange.Min.ToString();
					this.MaxBar.Value = (int)((m_kRange.Max - m_kRange.Clamp.Min) / m_fStep);
					this.MaxTextBox.Text = m_kRange.Max.ToString();
				}
				else
				{
					this.MinBar.Visible = false;
					this.MinTextBox.Visible = false;
					this.MaxBar.Visible = false;
					this.MaxTextBox.Visible = false;

					// The spins accept -1,000,000 to 1,000,000, and NumericUpDown throws for
					// values outside that.
					this.MinSpin.Value = (decimal)m_kRange.Min;
					this.MaxSpin.Value = (decimal)m_kRange.Max;
				}
			}
		}

		private void MinBar_Scroll(object sender, System.EventArgs e)
		{
			// Dragging Min past Max pushes the Max bar along, so the bars stay ordered.
			if( this.MinBar.Value > this.MaxBar.Value )
			{
				this.MaxBar.Value = this.MinBar.Value;
				// Running the Max handler also updates m_kRange.Max and its text box; it does not
				// call back, since the bars are now equal.
				MaxBar_Scroll(sender, e);
			}

			// This reverses the setter's mapping, so values snap to whole steps: bar 25 with step
			// 0.1 and clamp minimum 2 gives 4.5.
			m_kRange.Min = this.MinBar.Value * m_fStep + m_kRange.Clamp.Min;
			this.MinTextBox.Text = m_kRange.Min.ToString();
		}

		private void MaxBar_Scroll(object sender, System.EventArgs e)
		{
			// Mirror of MinBar_Scroll: dragging Max below Min drags the Min bar down with it and
			// recomputes Min.
			if( this.MaxBar.Value < this.MinBar.Value )
			{
				this.MinBar.Value = this.MaxBar.Value;
				MinBar_Scroll(sender, e);
			}

			m_kRange.Max = this.MaxBar.Value * m_fStep + m_kRange.Clamp.Min;
			this.MaxTextBox.Text = m_kRange.Max.ToString();
		}

		private void MinSpin_ValueChanged(object sender, System.EventArgs e)
		{
			// Spins write their value straight through with no Min-to-Max ordering check; the
			// setter's own assignment of Value also lands here when it changes the spin.
			m_kRange.Min = (float)this.MinSpin.Value;
		}

		private void MaxSpin_ValueChanged(object sender, System.EventArgs e)
		{
			m_kRange.Max = (float)this.MaxSpin.Value;
		}
	}
}
