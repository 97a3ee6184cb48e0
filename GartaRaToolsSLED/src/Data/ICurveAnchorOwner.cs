/*
 * Contract for an owner that creates, adds, inserts and removes curve anchors and lists them.
 */
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
	public interface ICurveAnchorOwner
	{
		CurveAnchor CreateAnchor();
		void AddAnchor( CurveAnchor c );
		void InsertAnchor( int index, CurveAnchor c );
		void RemoveAnchor( CurveAnchor c );
		IList AnchorCollection{ get; }
	}
}
