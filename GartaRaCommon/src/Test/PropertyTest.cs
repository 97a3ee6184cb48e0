/*
 * Checks the PropertySet built from [EditProperty] attributes. It counts every attributed
 * property, finds a property by remote name only when RemoteName is given, and writes through to
 * the holder when a value is set by remote name. It also checks TeslaCamera's remote names.
 */
using NUnit.Framework;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Common.Test
{
	/// <summary>
	/// Tests the property sets built from [EditProperty] attributes.
	/// </summary>
	public class PropertyTest : TestCase
	{
		/// <summary>
		/// A holder with one remote property and one local one.
		/// </summary>
		public class Holder : GenericPropertyHolder
		{
			private float m_fSpeed;
			private string m_sLabel;

			[EditProperty(RemoteName = "MaxSpeed")]
			public float Speed { get { return m_fSpeed; } set { m_fSpeed = value; } }

			[EditProperty]
			public string Label { get { return m_sLabel; } set { m_sLabel = value; } }
		}

		public PropertyTest(string name) : base(name)
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite(typeof(PropertyTest));
				return suite;
			}
		}

		public void TestSetByRemoteName()
		{
			Holder kHolder = new Holder();
			PropertySet ps = kHolder.PropertySet;
			Assertion.AssertEquals(2, ps.Count);
			// Label has no RemoteName, so the remote lookup does not find it under its own name.
			Assertion.AssertNull(ps.FindPropertyByRemoteName("Label"));
			Assertion.AssertEquals("Speed", ps.FindPropertyByRemoteName("MaxSpeed").Name);

			ps.SetPropertyByRemoteName("MaxSpeed", 2.5f);
			// Set through the property set, the value lands in the holder, as the Speed getter
			// shows.
			Assertion.AssertEquals(2.5f, kHolder.Speed);
		}

		public void TestCameraRemoteProperties()
		{
			PropertySet ps = PropertySet.CreatePropertySet(typeof(TeslaCamera));
			string[] names = { "ParallelProjection", "NearClipDistance", "FarClipDistance", "ViewWindow",
				"ViewMatrix", "BgColor", "Position", "Rotation" };
			foreach (string sName in names)
			{
				// The name is the assertion message, so a failure says which one is missing.
				Assertion.AssertNotNull(sName, ps.FindPropertyByRemoteName(sName));
			}
			// A remote name may differ from the property name: BgColor maps to BackgroundColor.
			Assertion.AssertEquals("BackgroundColor", ps.FindPropertyByRemoteName("BgColor").Name);
		}
	}
}
