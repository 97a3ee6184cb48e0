/*
 * Groups game objects that carry the HasAI trait and holds per-group spawn settings that are saved
 * as XML. ArrangeIntoFormation moves the members around the first member, using the offsets of the
 * named formation. Saving writes the formation as its index in the available-formation list and
 * the wave point as a name. Loading turns the index back into a description and parks the wave
 * point name in the object depot. FixupRefs later resolves that name through the document, once
 * every holder has been loaded.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Belief.Math3D;
using GartaRa.Common;
using GartaRa.Common.Controls;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Tesla.Formations;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for AIGroup.
	/// </summary>
	public class AIGroup : TraitHolderGroup
	{
		/// <summary>
		/// Formation name used to look up the formation in ArrangeIntoFormation; it is saved as its
		/// index in the available-formation list.
		/// </summary>
		private string m_sFormation = String.Empty;
		private int m_iWaveCount = 0;
		private bool m_bAutoWave = false;
		/// <summary>
		/// Held as an object reference while editing but saved only by name, so it has to be
		/// re-linked in FixupRefs.
		/// </summary>
		private ITraitHolder m_WavePoint = null;
		private float m_fRespawnRadius = 0.0f;
		private bool m_bIncremental = false;
		private int m_iDelayLength = 0;

		public AIGroup()
		{
			// Runs after the base constructor has added the group trait, so the group reports both
			// traits.
			this.AddCustomTrait(ObjectTrait.IsAIGroup);
		}

		#region Check Out Modification
		/// <summary>
		/// Accepts only game objects that carry the HasAI trait; plain holders and groups are
		/// turned down.
		/// </summary>
		public override bool CanAccept(ITraitHolder th)
		{
			if ((th is GameObject) &&
				th.HasTrait(ObjectTrait.HasAI))
			{
				return true;
			}
			return false;
		}
		#endregion

		#region Property Handling
		[DefaultValue("")]
		[EditProperty(Editor=typeof(GartaRa.Tools.SLED.Tesla.Formations.FormationEditor))]
		public string Formation
		{
			get
			{
				return m_sFormation;
			}
			set
			{
				m_sFormation = value;
			}
		}


		[EditProperty()]
		[DefaultValue(0)]
		public int WaveCount
		{
			get
			{
				return m_iWaveCount;
			}
			set
			{
				m_iWaveCount = value;
			}
		}

		[DefaultValue(false)]
		[EditProperty()]
		public bool AutoWave
		{
			get
			{
				return m_bAutoWave;
			}
			set
			{
				m_bAutoWave = value;
			}
		}

		[EditProperty()]
		[DefaultValue(null)]
		public ITraitHolder WavePoint
		{
			get
			{
				return m_WavePoint;
			}
			set
			{
				m_WavePoint = value;
			}
		}

		[DefaultValue(0.0f),
		 EditProperty()]
		public float RespawnRadius
		{
			get
			{
				return m_fRespawnRadius;
			}
			set
			{
				m_fRespawnRadius = value;
			}
		}

		[EditProperty()]
		[DefaultValue(false)]
		public bool Incremental
		{
			get
			{
				return m_bIncremental;
			}
			set
			{
				m_bIncremental = value;
			}
		}

		[DefaultValue(0)]
		[EditProperty()]
		public int DelayLength
		{
			get
			{
				return m_iDelayLength;
			}
			set
			{
				m_iDelayLength = value;
			}
		}
		#endregion

		#region Group Actions

		public void ArrangeIntoFormation()
		{
			// Looked up by the stored name; when nothing matches, f is null and the members stay
			// where they are.
			Formation f = FormationUtils.GetAvailableFormations()[this.Formation];

			if (f != null)
			{
				// The first member is the leader and keeps its place, so a group of one has
				// nothing to arrange.
				if (this.Count > 1)
				{
					GameObject leader = (GameObject) this[0];

					float y = leader.Rotation.ZVector * Vector3D.ZAxis;
					float x = leader.Rotation.ZVector * Vector3D.XAxis;

					// Math.Acos turns y into a heading between 0 and pi, and a negative x flips
					// its sign so headings on either side are told apart. For example, y = 0 with
					// x < 0 gives -pi/2.
					float angle = (float) Math.Acos( y );

					if (x < 0)
					{
						angle = -angle;
					}

					// Get the maximum radius
					float radius = 0.0f;
					// The largest radius, the leader's included, scales every offset. Members with
					// radius 2 and 3 get offsets times 3, and with all radii zero every member
					// lands on the leader.
					foreach (GameObject member in this)
					{
						if (member.Radius > radius)
						{
							radius = member.Radius;
						}
					}

					// Starts at 1 because slot 0 belongs to the leader; members past the
					// formation's last slot keep their current position.
					for (int i = 1; i < this.Count; i++)
					{
						if (i < f.Positions.Count)
						{
							GameObject member = (GameObject) this[i];

							// Offsets are added to the leader's position without any turn; the
							// rotation about the leader below lines them up with the leader's
							// heading.
							Vector3D vPos = new Vector3D(	leader.Position.x + f.Positions[i].x * radius,
															leader.Position.y + f.Positions[i].y * radius,
															leader.Position.z + f.Positions[i].z * radius);
							member.Position = vPos;

							// Each member first takes the leader's facing, then is turned about
							// the leader's position around Y by the heading angle.
							member.Rotation = leader.Rotation;
							member.RotateAroundPoint(angle, Vector3D.YAxis, leader.Position);
							member.Update();
						}
					}
				}
			}
		}

		#endregion

		#region ISLEDSerializable Members

		public override void Serialize(XmlNode kParent)
		{
			base.Serialize (kParent);

			// The formation is written as an index, not by name.
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Formation, FormationUtils.GetAvailableFormations().IndexOf(this.Formation));
			XmlHelper.SafeReplaceValue(kParent, DataLabel.WaveCount, this.WaveCount);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.AutoWave, this.AutoWave);

			// A missing wave point is written as an empty name.
			if (this.WavePoint != null)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.WavePoint, this.WavePoint.Name);
			}
			else
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.WavePoint, "");
			}

			XmlHelper.SafeReplaceValue(kParent, DataLabel.RespawnRadius, this.RespawnRadius);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Incremental, this.Incremental);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.DelayLength, this.DelayLength);
		}

		public override void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			base.Unserialize (kParent, depot);

			// Opens this group's depot frame; the wave point name waits there because the holder
			// it names may not be loaded yet.
			ObjectDepot group = depot.PushWrite();

			// A missing element reads as 0, the first formation; a negative index leaves Formation
			// unchanged.
			int formationsID = XmlHelper.GetIntValue(kParent, DataLabel.Formation, 0);
			if (formationsID >= 0)
			{
				this.Formation = FormationUtils.GetAvailableFormations()[formationsID].Description;
			}
			this.WaveCount = XmlHelper.GetIntValue(kParent, DataLabel.WaveCount);
			this.AutoWave = XmlHelper.GetBoolValue(kParent, DataLabel.AutoWave);

			// Have to defer linking up the wavepoint
			string wavePoint 	= XmlHelper.GetTextValue(kParent, DataLabel.WavePoint);
			group["wavepoint"]	= wavePoint;

			this.RespawnRadius	= XmlHelper.GetFloatValue(kParent, DataLabel.RespawnRadius);
			this.Incremental	= XmlHelper.GetBoolValue(kParent, DataLabel.Incremental);
			this.DelayLength	= XmlHelper.GetIntValue(kParent, DataLabel.DelayLength);
		}

		public override void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			// Base first, matching the order of depot calls in Unserialize, so PushRead meets the
			// frame this group wrote.
			base.FixupRefs (doc, depot);

			ObjectDepot group = depot.PushRead();
			string wavePoint = (string) group["wavepoint"];
			// Resolved here because the document now holds every loaded holder.
			this.WavePoint = doc.GetTraitHolderByName(wavePoint);
		}
		#endregion
	}
}
