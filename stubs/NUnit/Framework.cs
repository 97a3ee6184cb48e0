// Stand-in for NUnit 1.x (namespace NUnit.Framework: ITest, TestCase, TestSuite, Assertion), which the
// project's tests are written against. No served NUnit still has this API, so this small copy
// is written from the tests' calls; Runner.cs holds the console runner.
using System;
using System.Collections;
using System.Reflection;

namespace NUnit.Framework
{
	/// <summary>
	/// A test case or a suite of them; the type of every static Suite property.
	/// </summary>
	public interface ITest
	{
	}

	/// <summary>
	/// One test: SetUp, RunTest and TearDown, in that order.
	/// </summary>
	public abstract class TestCase : ITest
	{
		private string m_sName;

		public TestCase()
		{
		}

		public TestCase(string name)
		{
			m_sName = name;
		}

		public string Name
		{
			get { return m_sName; }
		}

		protected virtual void SetUp()
		{
		}

		protected virtual void TearDown()
		{
		}

		/// <summary>
		/// Invokes the public method called Name.
		/// </summary>
		protected virtual void RunTest()
		{
			GetType().GetMethod(m_sName, Type.EmptyTypes).Invoke(this, null);
		}

		internal void Run()
		{
			SetUp();
			try
			{
				RunTest();
			}
			finally
			{
				TearDown();
			}
		}
	}

	/// <summary>
	/// A list of tests, run in the order they were added.
	/// </summary>
	public class TestSuite : ITest
	{
		internal ArrayList m_kTests = new ArrayList();

		public void AddTest(ITest test)
		{
			m_kTests.Add(test);
		}

		/// <summary>
		/// Adds one case per public void Test* method of the class, made through its (string name)
		/// constructor.
		/// </summary>
		public void AddTestSuite(Type testClass)
		{
			foreach (MethodInfo method in testClass.GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (method.Name.StartsWith("Test") && method.ReturnType == typeof(void) && method.GetParameters().Length == 0)
				{
					AddTest((ITest)Activator.CreateInstance(testClass, new object[] { method.Name }));
				}
			}
		}
	}

	internal class AssertionFailedError : Exception
	{
		public AssertionFailedError(string message) : base(message)
		{
		}
	}

	public class Assertion
	{
		private Assertion()
		{
		}

		public static void Assert(bool condition)
		{
			Assert(null, condition);
		}

		public static void Assert(string message, bool condition)
		{
			if (!condition)
			{
				Fail(message);
			}
		}

		public static void AssertEquals(object expected, object actual)
		{
			AssertEquals(null, expected, actual);
		}

		public static void AssertEquals(string message, object expected, object actual)
		{
			if (!object.Equals(expected, actual))
			{
				Fail((message == null ? "" : message + " ") + "expected:<" + expected + "> but was:<" + actual + ">");
			}
		}

		public static void AssertNull(object o)
		{
			Assert("expected null", o == null);
		}

		public static void AssertNotNull(object o)
		{
			AssertNotNull(null, o);
		}

		public static void AssertNotNull(string message, object o)
		{
			Assert(message == null ? "expected not null" : message, o != null);
		}

		public static void Fail(string message)
		{
			throw new AssertionFailedError(message == null ? "failed" : message);
		}
	}
}
