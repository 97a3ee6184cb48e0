using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using GartaRa.Common.Controls.Palettes;

namespace GartaRa.Common.Test
{
	/// <summary>
	/// Tests that a palette layout saved by PaletteManager.SaveSettings comes back with
	/// LoadSettings. Palettes are windows, so run it under a display (xvfb-run).
	/// </summary>
	public class DockingTest : TestCase
	{
		/// <summary>
		/// The Palettes menu, with a way to raise Popup as opening it would.
		/// </summary>
		private class PaletteMenu : MenuItem
		{
			public void Open()
			{
				OnPopup(EventArgs.Empty);
			}
		}

		private string m_sFile = Path.Combine(Path.GetTempPath(), "DockingTest.palettes");
		private Form m_kSaved = new Form();
		private Form m_kLoaded = new Form();
		private PaletteMenu m_kMenu;
		private Control m_kA, m_kB;

		public DockingTest(string name) : base(name)
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite(typeof(DockingTest));
				return suite;
			}
		}

		/// <summary>
		/// Saves A with B as a tab beside it and C hidden at the right, then loads that into a
		/// layout that has all three apart and shown.
		/// </summary>
		protected override void SetUp()
		{
			PaletteManager kManager = NewLayout(m_kSaved);
			kManager.AddPalette(m_kB, "B", kManager.AddPalette(m_kA, "A", PaletteManager.DockState.Left));
			kManager.AddPalette(new Panel(), "C", PaletteManager.DockState.Right);
			m_kMenu.MenuItems[2].PerformClick();
			kManager.SaveSettings(m_sFile);

			kManager = NewLayout(m_kLoaded);
			kManager.AddPalette(m_kA, "A", PaletteManager.DockState.Left);
			kManager.AddPalette(m_kB, "B", PaletteManager.DockState.Right);
			kManager.AddPalette(new Panel(), "C", PaletteManager.DockState.Bottom);
			kManager.LoadSettings(m_sFile);
		}

		protected override void TearDown()
		{
			File.Delete(m_sFile);
			m_kSaved.Dispose();
			m_kLoaded.Dispose();
		}

		private PaletteManager NewLayout(Form kHost)
		{
			m_kMenu = new PaletteMenu();
			m_kA = new Panel();
			m_kB = new Panel();
			return new PaletteManager(kHost, m_kMenu);
		}

		/// <summary>
		/// The tab group that shows the palette.
		/// </summary>
		private static TabControl TabGroup(Control kPalette)
		{
			while (kPalette != null && !(kPalette is TabControl))
				kPalette = kPalette.Parent;
			return (TabControl)kPalette;
		}

		public void TestHiddenPaletteStaysHidden()
		{
			m_kMenu.Open();
			Assertion.Assert(m_kMenu.MenuItems[0].Checked);
			Assertion.Assert(!m_kMenu.MenuItems[2].Checked);
		}

		public void TestTabbedPaletteStaysWithPartner()
		{
			Assertion.AssertNotNull(TabGroup(m_kA));
			Assertion.AssertEquals(TabGroup(m_kA), TabGroup(m_kB));
		}

		/// <summary>
		/// A floating palette opens clear of the palettes docked at the host's edges.
		/// </summary>
		public void TestFloatingPaletteClearOfDocked()
		{
			Form kHost = new Form();
			kHost.Size = new System.Drawing.Size(800, 600);
			PaletteManager kManager = NewLayout(kHost);
			kManager.AddPalette(m_kA, "A", PaletteManager.DockState.Left);
			kManager.AddPalette(m_kB, "B", PaletteManager.DockState.Floating);
			kHost.Show();
			Assertion.Assert(!m_kB.FindForm().Bounds.IntersectsWith(m_kA.RectangleToScreen(m_kA.ClientRectangle)));
			kHost.Dispose();
		}
	}
}
