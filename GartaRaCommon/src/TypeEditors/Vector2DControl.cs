using System.Windows.Forms;

using Belief.Math3D;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Pop-up form with one text box per axis, used by Vector2DEditor and Vector2DBoundEditor.
	/// </summary>
	public class Vector2DControl : VectorControlBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Vector2DControl() : base(2)
		{
			Name = "Vector2DControl";
		}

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
