/*
 * Checks that Preferences keeps a bool, an int and an XmlDocument through Export and Import, and
 * that ObjectDepot hands back nested entries in the order they were pushed. Preferences is shared
 * static state, so each test first imports a missing file to start empty, and TearDown deletes the
 * temp file and imports it again.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using NUnit.Framework;
using GartaRa.Common.Collections;

namespace GartaRa.Test
{
	/// <summary>
	/// Tests Preferences and ObjectDepot.
	/// </summary>
	public class CollectionsTest : TestCase
	{
		private string m_sFile = Path.Combine(Path.GetTempPath(), "CollectionsTest.Preferences.xml");

		public CollectionsTest(string name) : base(name)
		{
		}

		protected override void TearDown()
		{
			// File.Delete does not throw when the file is absent, so this also holds after a test
			// that never exported.
			File.Delete(m_sFile);
			// Leaves no preferences behind for the tests that follow.
			Preferences.Import(m_sFile);
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite(typeof(CollectionsTest));
				return suite;
			}
		}

		public void TestPreferencesExportImport()
		{
			XmlDocument kDoc = new XmlDocument();
			kDoc.LoadXml("<layout><pane name=\"Properties\"/></layout>");
			// Starts from no preferences, whatever the program imported at start.
			Preferences.Import(m_sFile + ".missing");
			Preferences.Store("ToolTipsOn", false);
			Preferences.Store("MainFormWidth", 1024);
			Preferences.Store("PaletteManager.Configs.Main", kDoc);
			Preferences.Export(m_sFile);

			// A missing file leaves no preferences, so every default comes back.
			Preferences.Import(m_sFile + ".missing");
			bool bValue;
			// After the reset the stored false is gone, so the default true comes back.
			Preferences.Retrieve("ToolTipsOn", out bValue, true);
			Assertion.Assert(bValue);
			Assertion.AssertNull(Preferences.Retrieve("PaletteManager.Configs.Main"));

			Preferences.Import(m_sFile);
			int iValue;
			Preferences.Retrieve("ToolTipsOn", out bValue, true);
			Preferences.Retrieve("MainFormWidth", out iValue, 800);
			Assertion.AssertEquals(false, bValue);
			Assertion.AssertEquals(1024, iValue);
			// MainFormHeight was never stored, so even the imported set yields the default 600,
			// while the stored false and 1024 above win over their defaults.
			Preferences.Retrieve("MainFormHeight", out iValue, 600);
			Assertion.AssertEquals(600, iValue);
			XmlDocument kRead = (XmlDocument)Preferences.Retrieve("PaletteManager.Configs.Main");
			// The markup is compared, not the references, since the document came back through the
			// file.
			Assertion.AssertEquals(kDoc.OuterXml, kRead.OuterXml);
		}

		public void TestObjectDepotPushOrder()
		{
			ObjectDepot depot = new ObjectDepot();
			// Each PushWrite adds a child depot: the outer depot ends up with two, and first with
			// one nested child.
			ObjectDepot first = depot.PushWrite();
			first["Name"] = "Leader";
			first.PushWrite()["Members"] = new ArrayList(new string[] { "Wingman" });
			depot.PushWrite()["Name"] = "Target";

			// PushRead returns the children in write order: this call yields the Leader entry and
			// the next one the Target entry.
			ObjectDepot read = depot.PushRead();
			Assertion.AssertEquals("Leader", read["Name"]);
			Assertion.AssertEquals("Wingman", ((ArrayList)read.PushRead()["Members"])[0]);
			read = depot.PushRead();
			Assertion.AssertEquals("Target", read["Name"]);
			// A key never written reads as null.
			Assertion.AssertNull(read["Members"]);
		}
	}
}
