using System.Windows.Forms;

using Belief.Math3D;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Pop-up form with one text box per axis, used by Vector3DEditor and Vector3DBoundEditor.
	/// </summary>
	public class Vector3DControl : VectorControlBase
	{
		public System.Windows.Forms.TextBox TextZ;

		/// <summary>
		/// Constructor
		/// </summary>
		public Vector3DControl() : base(3)
		{
			Name = "Vector3DControl";
			TextZ = m_kTextBoxes[2];
		}

		/// <summary>
		/// Reads the three boxes as floats, so each must hold a number when the value is taken.
		/// </summary>
		public Vector3D Value
		{
			get
			{
				return new Vector3D( float.Parse( TextX.Text ), float.Parse( TextY.Text ), float.Parse( TextZ.Text ) );
			}
			set
			{
				TextX.Text = value.x.ToString();
				TextY.Text = value.y.ToString();
				TextZ.Text = value.z.ToString();
			}
		}
	}
}
