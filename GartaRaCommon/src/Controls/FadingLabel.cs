namespace GartaRa.Common.Controls {

	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	///<summary>
	///This is a special label control that behaves like a marquee.  When
	/// turned on, it will display its content for a certain amount of time
	/// and then will fade out.
	///</summary>
	public class FadingLabel : Label
	{
		
		#region Private and data members
		private System.ComponentModel.Container components = null;
		private Timer _timer;					// the underlying clock of the fading operations
		private int _duration = 1000;			// total milliseconds of fade
		private int _steps = 16;				// number of steps in fade
		private int _fadeDelay = 500;			// delay before fade occurs

		/// <summary>The most recently calculated amount of ms left in fade.</summary>
		public int TimeLeft;
		/// <summary>The forecolor of text before fading started.</summary>
		private System.Drawing.Color _originalColor;
		#endregion

		#region Constructor (and cleanup)
		///<summary>Constructor</summary>
		public FadingLabel() 
		{
			InitializeComponent();
			_timer = new Timer();
			_timer.Tick += new System.EventHandler(Timer_Tick);
			components.Add(_timer);
			// The label starts hidden at run time and is shown only by Pulse.
			if(!DesignMode) Hide();
		}

		///<summary>Called when component gets cleared.</summary>
		protected override void Dispose( bool disposing )
		{
			// The timer is stopped before disposal so that no tick reaches a control being torn
			// down.
			_timer.Enabled = false;
			if(disposing) if(components!=null) components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Designer's code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region Private implementation
		///<summary>Called whenever the clock advances.</summary>
		/// <param name="sender">The sending event.</param>
		/// <param name="args">Event arguments (not used).</param>
		private void Timer_Tick(object sender, System.EventArgs args) 
		{
			// decrement the stopwatch by how long the clock waits between clock ticks
			TimeLeft-=_timer.Interval;
			// if no time remains, end the fade.
			if(TimeLeft<=0) {EndFading(); return;}
			// if fade delay has passed, adjust clock interval to make next tick in the step sizes. 
			if(Duration-FadeDelay==TimeLeft)
			{
				// The interval is kept at 1 ms or more, since integer division can give 0 for
				// short fades.
				if((Duration-FadeDelay)/Steps<1) _timer.Interval = 1;
				else _timer.Interval = (Duration-FadeDelay)/Steps;
			}
			// calculate the percent of time specified as a percent of the total time.  use percent as opacity.
			int alpha = _originalColor.A*TimeLeft/(Duration-FadeDelay);
			// Clamped to the range 0 to 255 that Color.FromArgb accepts.
			if(alpha<0) alpha=0; if(alpha>255) alpha=255;
			this.ForeColor = Color.FromArgb(alpha,_originalColor);
		}

		/// <summary>Ends the fading operation.</summary>
		private void EndFading()
		{
			_timer.Stop();
			this.Hide();
			// The original colour is put back so the next Pulse starts at full opacity.
			this.ForeColor=_originalColor;
		}
		#endregion
		
		#region properties
		///<summary>The total number of milliseconds that the label will remain visible after being activated.</summary>
		[DescriptionAttribute("How total time (in ms) the text remains visible")]
		[CategoryAttribute("Behavior")]
		[DefaultValue(1000)]
		public int Duration {get {return _duration;} set {_duration=value; Validate();}}

		///<summary>The number of steps over wich the fade will take.</summary>
		[DefaultValueAttribute(16)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("The number of steps over which text fades out")]
		public int Steps {get {return _steps;} set {_steps=value;}}

		/// <summary>How many milliseconds after being activated will the control begin fading.</summary>
		[CategoryAttribute("Behavior")]
		[DefaultValueAttribute(500)]
		[DescriptionAttribute("How long (ins ms) before fading begins")]
		public int FadeDelay {get { return _fadeDelay; } set { _fadeDelay=value; Validate();}}

		///<summary>Makes sure properties are set to meaningful values.</summary>
		private void Validate()
		{
			// Keeps the fade span above zero so the alpha division in Timer_Tick never divides by
			// zero.
			if(_fadeDelay>=_duration) _fadeDelay=_duration-1;
		}
		#endregion

		#region Public implementation
		/// <summary>Causes the control to appear, wait, then fade out.</summary>
		public void Pulse()
		{
			// A new pulse restarts at once; ending the current one first restores the colour saved
			// before it.
			if(_timer.Enabled) EndFading();		// interupt current pulse
			// The colour is saved before any fading so alpha is scaled from the colour the label
			// really has.
			_originalColor = this.ForeColor;
			TimeLeft = Duration;
			_timer.Interval = FadeDelay;
			_timer.Start();
			this.Show();
		}
		#endregion

	}
}
