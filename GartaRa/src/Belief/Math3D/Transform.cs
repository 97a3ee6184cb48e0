/*
 * Groups a rotation matrix, a position and a uniform scale, and writes and reads them as XML under
 * kParent: "position" and "rotation" child elements plus a "scale" value.
 */
using Belief.Math3D;
using GartaRa.Common.Utils;
using System.Xml;

namespace Belief.Math3D
{
	public class Transform
	{
		public Matrix		Rotation;
		public Vector3D		Position;
		public float		Scale;

		/// <summary>
		/// Identity rotation, zero position, scale 1.
		/// </summary>
		public Transform()
		{
			Rotation	= new Matrix();
			Position	= Vector3D.Zero;
			Scale		= 1;
		}

		/// <summary>
		/// Stores the rot reference itself, so later changes to that Matrix also show through
		/// Rotation.
		/// </summary>
		public Transform( Matrix rot, Vector3D pos, float s )
		{
			Rotation	= rot;
			Position	= pos;
			Scale		= s;
		}

		public void Serialize( XmlNode kParent )
		{
			Position.Serialize(	XmlHelper.SafeCreateElement( kParent, "position" ) );
			// Rotation.Serialize keeps only the 3x3 block, so the position is saved only through
			// Position.
			Rotation.Serialize(	XmlHelper.SafeCreateElement( kParent, "rotation" ) );
			XmlHelper.SafeReplaceValue( kParent, "scale", Scale.ToString() );
		}
		
		public void Unserialize( XmlNode kParent )
		{
			Position.Unserialize(	kParent.SelectSingleNode( "position" ) );
			Rotation.Unserialize(	kParent.SelectSingleNode( "rotation" ) );
			Scale			= XmlHelper.GetFloatValue( kParent, "scale", 1 );
		}
	}
}
