/*
 * Represents a river as a curve of TerrainRiverAnchor objects held in a property container, with a
 * default width and color for new anchors. Fixup and the add and insert methods keep each anchor's
 * Parent pointing at this mesh. Removal destroys the anchor's remote side.
 */
using System;
using System.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	[Serializable]
	public class TerrainRiverMesh : HabitatOwner, ICurveAnchorOwner
	{
		public TerrainRiverMesh()
		{
		}

		/// <summary>
		/// Anchors restored from storage do not get their Parent through AddAnchor, so it is set
		/// here after base.Fixup.
		/// </summary>
		public override void Fixup()
		{
			base.Fixup();

			foreach(TerrainRiverAnchor kAnchor in Anchors)
			{
				kAnchor.Parent = this;
			}
		}

		GenericPropertyContainer m_kAnchors;
		[EditPropertyAttribute(RemoteName="Anchors")]
		public GenericPropertyContainer Anchors
		{
			get { return m_kAnchors; }
			set { m_kAnchors = value; }
		}
		
		float m_fDefaultRiverWidth;
		[EditPropertyAttribute(RemoteName="DefaultWidth")]
		public float DefaultWidth
		{
			get { return m_fDefaultRiverWidth; }
			set { m_fDefaultRiverWidth = value; }
		}

		Color4 m_kDefaultRiverColor;
		[EditPropertyAttribute(RemoteName="DefaultColor")]
		public Color4 DefaultColor
		{
			get { return m_kDefaultRiverColor; }
			set { m_kDefaultRiverColor = value; }
		}
		#region Manage Anchors
		/// <summary>
		/// The anchor's remote side is created and all six widths are set to DefaultWidth and its
		/// color to DefaultColor. The anchor is not added to the mesh; AddAnchor or InsertAnchor
		/// must be called for that.
		/// </summary>
		public CurveAnchor CreateAnchor()
		{
			TerrainRiverAnchor kResult = new TerrainRiverAnchor();
			kResult.CreateRemote();
			kResult.LeftWidth = kResult.RightWidth
				= kResult.NextControlLeftWidth = kResult.NextControlRightWidth = 
				kResult.PreviousControlLeftWidth = kResult.PreviousControlRightWidth = 
				DefaultWidth;
			kResult.Color = DefaultColor;

			return kResult;
		}

		public void AddAnchor(CurveAnchor c)
		{
			Anchors.Add(c);
			c.Parent = this;
		}

		public void InsertAnchor(int index, CurveAnchor c)
		{
			Anchors.Insert(index,c);
			c.Parent = this;
		}

		/// <summary>
		/// The anchor's Parent is left unchanged after removal.
		/// </summary>
		public void RemoveAnchor(CurveAnchor c)
		{
			Anchors.Remove(c);
			c.DestroyRemote();
		}

		public IList AnchorCollection
		{
			get { return Anchors.Children; }
		}
	}
	#endregion
}
