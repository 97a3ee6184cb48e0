using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Common.Test
{
	/// <summary>
	/// Tests the Tesla client against the renderer stand-in, Tesla_pt.exe from stubs/Tesla, which
	/// the client starts itself from the build folder. Needs an X display (xvfb-run): cameras
	/// send the window they draw in.
	/// </summary>
	public class TeslaStandInTest : TestCase
	{
		/// <summary>
		/// The client with the pick that TeslaClientSLED adds, which this part cannot reach.
		/// </summary>
		public class PickingClient : TeslaClient
		{
			public PickingClient(string sBaseDir) : base(sBaseDir)
			{
			}

			public IPropertyHolder PickObject(TeslaCamera kCam, int x, int y)
			{
				TeslaRequest kRequest = new TeslaRequest(TeslaRequest.CommandId.PICK_OBJECT);
				kRequest.Writer.Write(GetIDFromObject(kCam));
				kRequest.Writer.Write(x);
				kRequest.Writer.Write(y);
				SendRequest(kRequest);

				TeslaResponse kResponse;
				RecieveAck(out kResponse);
				return GetObjectFromID(kResponse.Reader.ReadInt32());
			}
		}

		/// <summary>
		/// A placed object as the engine knows one (remote type "Object"), with only a position.
		/// </summary>
		public class Placed : GenericPropertyHolder
		{
			private Vector3D m_kPosition;

			[EditProperty(RemoteName = "Position")]
			public Vector3D Position { get { return m_kPosition; } set { m_kPosition = value; } }
		}

		private static PickingClient s_kClient = null;
		private TeslaClient m_kPrevious;

		public TeslaStandInTest(string name) : base(name)
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite(typeof(TeslaStandInTest));
				return suite;
			}
		}

		/// <summary>
		/// One client serves the suite. It is made as the editor makes its own: nothing listens
		/// yet, so Connect runs Tesla_pt.exe from the folder it is given, here the build folder.
		/// The holders use TeslaClient.Instance, which is handed back after each test.
		/// </summary>
		protected override void SetUp()
		{
			m_kPrevious = TeslaClient.Instance;
			if (s_kClient == null)
			{
				RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(Placed), "Object");
				s_kClient = new PickingClient(AppDomain.CurrentDomain.BaseDirectory);
			}
			TeslaClient.Instance = s_kClient;
		}

		protected override void TearDown()
		{
			TeslaClient.Instance = m_kPrevious;
		}

		/// <summary>
		/// A camera in a new world, 500 up over (10, 0, -20), looking down with +Z up, in a 400 by
		/// 300 window; its ViewMatrix has been read back.
		/// </summary>
		private TeslaCamera LookDown()
		{
			TeslaCamera kCamera = new TeslaWorld(s_kClient).CreateCamera();
			Control kWindow = new Control();
			kWindow.Size = new Size(400, 300);
			kCamera.Owner = kWindow;
			kCamera.Position = new Vector3D(10, 500, -20);
			kCamera.Right = Vector3D.XAxis;
			kCamera.Up = Vector3D.ZAxis;
			kCamera.Direction = Vector3D.NegYAxis;
			kCamera.Update();
			kCamera.RefreshWorldToScreen();
			return kCamera;
		}

		/// <summary>
		/// Connecting pulled the type table: the camera's view matrix is a matrix, a branching
		/// node's ranges are ranges, and texture layers list no Parent.
		/// </summary>
		public void TestTypeTable()
		{
			Assertion.AssertEquals(typeof(Matrix), RemotePropertyList.GetRemotePropertyList("Camera").PropertyNameToTypeMap["ViewMatrix"]);
			Assertion.AssertEquals(typeof(FloatRange), RemotePropertyList.GetRemotePropertyList("TerrainPlant::BranchingNode").PropertyNameToTypeMap["ChildAngle"]);
			Assertion.Assert(!RemotePropertyList.GetRemotePropertyList("TerrainHabitatTextureLayer").PropertyNameToTypeMap.ContainsKey("Parent"));
		}

		/// <summary>
		/// The camera's values go over and its ViewMatrix comes back: the point below it shows at
		/// the centre of its window, and the ray through a pixel leads back to that pixel.
		/// </summary>
		public void TestCameraRay()
		{
			TeslaCamera kCamera = LookDown();
			Assertion.AssertEquals(new Point(200, 150), kCamera.WorldToScreenPoint(new Vector3D(10, 0, -20)));

			Vector3D kStart, kDir;
			kCamera.GetCameraRay(100, 60, out kStart, out kDir);
			Assertion.AssertEquals(new Point(100, 60), kCamera.WorldToScreenPoint(kStart + kDir * 300.0f));
		}

		/// <summary>
		/// Added children go into the remote container, and a deleted one leaves it: a query
		/// brings back both, then only the one left.
		/// </summary>
		public void TestContainerChildren()
		{
			GenericPropertyContainer kContainer = new GenericPropertyContainer();
			GenericPropertyContained kFirst = new GenericPropertyContained();
			GenericPropertyContained kSecond = new GenericPropertyContained();
			kContainer.CreateRemote();
			kFirst.CreateRemote();
			kSecond.CreateRemote();
			kContainer.Add(kFirst);
			kContainer.Add(kSecond);

			// Forgotten here only, so the children can come back from the engine's copy alone.
			s_kClient.DisableCommunications = true;
			kContainer.RemoveAll();
			s_kClient.DisableCommunications = false;
			kContainer.QueryRemote();
			Assertion.AssertEquals(2, kContainer.Count);
			Assertion.AssertEquals(kSecond, kContainer[1]);

			kSecond.DestroyRemote();
			kContainer.QueryRemote();
			Assertion.AssertEquals(1, kContainer.Count);
			Assertion.AssertEquals(kFirst, kContainer[0]);
		}

		/// <summary>
		/// A pick at the pixel where a placed object shows finds it; one at empty ground finds
		/// nothing.
		/// </summary>
		public void TestPickObject()
		{
			TeslaCamera kCamera = LookDown();
			Placed kPlaced = new Placed();
			kPlaced.Position = new Vector3D(60, 0, 10);
			kPlaced.CreateRemote();

			Point p = kCamera.WorldToScreenPoint(kPlaced.Position);
			Assertion.AssertEquals(kPlaced, s_kClient.PickObject(kCamera, p.X, p.Y));
			Assertion.AssertNull(s_kClient.PickObject(kCamera, 0, 0));
		}

		/// <summary>
		/// A range and the range it is clamped to, saved to a file and loaded back as new objects
		/// with the same values.
		/// </summary>
		public void TestTerrainFile()
		{
			FloatRange kClamp = new FloatRange(100.0f, -100.0f, null);
			FloatRange kRange = new FloatRange(20.0f, 5.0f, kClamp);
			kClamp.CreateRemote();
			kRange.CreateRemote();
			string sFile = Path.Combine(Path.GetTempPath(), "TeslaStandInTest.ter");
			s_kClient.SaveTerrainFile(kRange, sFile);

			FloatRange kLoaded = (FloatRange)s_kClient.LoadTerrainFile(sFile);
			File.Delete(sFile);
			Assertion.Assert(kLoaded != kRange);
			Assertion.AssertEquals(20.0f, kLoaded.Max);
			Assertion.AssertEquals(5.0f, kLoaded.Min);
			Assertion.AssertEquals(-100.0f, kLoaded.Clamp.Min);
		}
	}
}
