using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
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

		/// <summary>
		/// A holder whose Scale can be reset to its default, one of its properties read-only, and
		/// the whole of it read-only while Locked is set.
		/// </summary>
		public class Resettable : GenericPropertyHolder
		{
			private float m_fScale = 2.0f;
			private float m_fWidth = 2.0f;
			public bool Locked;

			[EditProperty, DefaultValue(1.0f)]
			public float Scale { get { return m_fScale; } set { m_fScale = value; } }

			[EditProperty(ReadOnly = true), DefaultValue(1.0f)]
			public float Width { get { return m_fWidth; } set { m_fWidth = value; } }

			public bool ReadOnly { get { return Locked; } }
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
			Assertion.AssertNull(ps.FindPropertyByRemoteName("Label"));
			Assertion.AssertEquals("Speed", ps.FindPropertyByRemoteName("MaxSpeed").Name);

			ps.SetPropertyByRemoteName("MaxSpeed", 2.5f);
			Assertion.AssertEquals(2.5f, kHolder.Speed);
		}

		private static object Field(object o, string sName)
		{
			return o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Reset on the right-click menu of the Properties palette, on a row picked as a user picks
		/// it.
		/// </summary>
		private static void Reset(PropertyEditor kEditor, string sRow)
		{
			foreach (ListViewItem kItem in ((ListView)Field(kEditor, "PropertyList")).Items)
				kItem.Selected = (kItem.Text == sRow);
			((MenuItem)Field(kEditor, "menuContextReset")).PerformClick();
		}

		/// <summary>
		/// The Properties palette resets neither a read-only property nor any property of a
		/// read-only object, and shows another object from its top row after the list was
		/// scrolled.
		/// </summary>
		public void TestEditorResetAndScroll()
		{
			Form kForm = new Form();
			PropertyEditor kEditor = new PropertyEditor();
			kEditor.Height = 40;
			kForm.Controls.Add(kEditor);
			kForm.Show();
			try
			{
				Resettable kHolder = new Resettable();
				kEditor.SelectedObject = kHolder;
				Reset(kEditor, "Width");
				Assertion.AssertEquals(2.0f, kHolder.Width);
				kHolder.Locked = true;
				Reset(kEditor, "Scale");
				Assertion.AssertEquals(2.0f, kHolder.Scale);
				kHolder.Locked = false;
				Reset(kEditor, "Scale");
				Assertion.AssertEquals(1.0f, kHolder.Scale);

				ScrollBar kBar = (ScrollBar)Field(kEditor, "ScrollBar");
				kBar.Value = 20;
				kEditor.GetType().GetMethod("ScrollBar_Scroll", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(kEditor, new object[] { kBar, new ScrollEventArgs(ScrollEventType.ThumbPosition, 20) });
				Assertion.AssertEquals(-20, ((ListView)Field(kEditor, "PropertyList")).Top);
				kEditor.SelectedObject = new Holder();
				Assertion.AssertEquals(0, ((ListView)Field(kEditor, "PropertyList")).Top);
				Assertion.AssertEquals(0, kBar.Value);
			}
			finally
			{
				kForm.Dispose();
			}
		}

		public void TestCameraRemoteProperties()
		{
			PropertySet ps = PropertySet.CreatePropertySet(typeof(TeslaCamera));
			string[] names = { "ParallelProjection", "NearClipDistance", "FarClipDistance", "ViewWindow",
				"ViewMatrix", "BgColor", "Position", "Rotation" };
			foreach (string sName in names)
			{
				Assertion.AssertNotNull(sName, ps.FindPropertyByRemoteName(sName));
			}
			Assertion.AssertEquals("BackgroundColor", ps.FindPropertyByRemoteName("BgColor").Name);
		}
	}
}
