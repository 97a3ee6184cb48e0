using System;
using System.Xml;
using NUnit.Framework;
using Belief.Math3D;

namespace GartaRa.Test
{
	/// <summary>
	/// Tests Belief.Math3D: the vector rules and the ray against plane tests that picking and the
	/// axis gizmo use.
	/// </summary>
	public class MathTest : TestCase
	{
		public MathTest(string name) : base(name)
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite(typeof(MathTest));
				return suite;
			}
		}

		private static bool Near(Vector3D a, Vector3D b)
		{
			return (a - b).GetMagnitude() < 1e-5f;
		}

		public void TestPlaneIntersection()
		{
			Plane kPlane = new Plane(Vector3D.YAxis, new Vector3D(5, 2, 7));
			Vector3D start = new Vector3D(1, 10, 3);
			Vector3D end = new Vector3D(1, -6, 3);
			Assertion.Assert(kPlane.IsIntersection(start, end));
			Assertion.AssertEquals(new Vector3D(1, 2, 3), kPlane.GetIntersection(start, end));
		}

		public void TestPlaneMissed()
		{
			Plane kPlane = new Plane(Vector3D.YAxis, 2f);
			// Stops short of the plane, and runs beside it.
			Assertion.Assert(!kPlane.IsIntersection(new Vector3D(0, 10, 0), new Vector3D(0, 3, 5)));
			Assertion.Assert(!kPlane.IsIntersection(new Vector3D(0, 1, 0), new Vector3D(9, 1, 0)));
		}

		public void TestPlaneThroughThreePoints()
		{
			Polygon3D kPoly = new Polygon3D();
			kPoly.Points.Add(new Vector3D(0, 1, 0));
			kPoly.Points.Add(new Vector3D(4, 1, 0));
			kPoly.Points.Add(new Vector3D(0, 1, 4));
			Vector3D hit = kPoly.GetPlane().GetIntersection(new Vector3D(2, 5, 2), new Vector3D(2, -3, 2));
			Assertion.AssertEquals(new Vector3D(2, 1, 2), hit);
		}

		public void TestCrossAndDot()
		{
			Assertion.AssertEquals(Vector3D.ZAxis, Vector3D.Cross(Vector3D.XAxis, Vector3D.YAxis));
			Assertion.AssertEquals(0f, Vector3D.Dot(Vector3D.XAxis, Vector3D.YAxis));
			Assertion.AssertEquals(-1f, Vector3D.NegYAxis * Vector3D.YAxis);
		}

		public void TestNormalize()
		{
			Vector3D v = new Vector3D(3, 0, 4);
			v.Normalize();
			Assertion.AssertEquals(new Vector3D(0.6f, 0, 0.8f), v);
		}

		public void TestVector2DNormalizeReturnsOldLength()
		{
			Vector2D v = new Vector2D(6, 8);
			Assertion.AssertEquals(10f, v.Normalize());
			Assertion.Assert(v == new Vector2D(0.6f, 0.8f));
		}

		public void TestMultiplyRotatesAndTransformMoves()
		{
			Quaternion q = Quaternion.CreateQuaternion();
			q.FromAngleAxis((float)Math.PI / 2, Vector3D.YAxis);
			Matrix m = q.ToRotationMatrix();
			m.Position = new Vector3D(10, 0, 0);
			Vector3D v = Vector3D.XAxis;
			v.Multiply(m);
			Assertion.Assert(Near(new Vector3D(0, 0, -1), v));
			v = Vector3D.XAxis;
			v.Transform(m);
			Assertion.Assert(Near(new Vector3D(10, 0, -1), v));
		}

		public void TestMatrixAverage()
		{
			Matrix m = new Matrix(Matrix.Zero);
			m.Add(Matrix.Identity);
			m.Add(Matrix.Identity);
			m.Divide(2f);
			Assertion.AssertEquals(Matrix.Identity.ToString(), m.ToString());
		}

		public void TestSerializeRoundTrip()
		{
			XmlDocument kDoc = new XmlDocument();
			kDoc.LoadXml("<position/>");
			new Vector3D(1.5f, -2, 3).Serialize(kDoc.DocumentElement);
			Vector3D v = Vector3D.Zero;
			v.Unserialize(kDoc.DocumentElement);
			Assertion.AssertEquals(new Vector3D(1.5f, -2, 3), v);
		}
	}
}
