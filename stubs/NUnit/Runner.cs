// Stand-in for the NUnit 1.x console runner (NUnit.TextUI.TestRunner): runs the static Suite of a
// class and prints each failure, then "N passed, N failed". See Framework.cs.
using System;
using System.Reflection;
using NUnit.Framework;

namespace NUnit.TextUI
{
	public class TestRunner
	{
		private TestRunner()
		{
		}

		/// <summary>
		/// Runs the tests of suiteClass.Suite and returns the number that failed.
		/// </summary>
		public static int Run(Type suiteClass)
		{
			ITest suite = (ITest)suiteClass.GetProperty("Suite", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
			int passed = 0;
			int failed = 0;
			Run(suite, ref passed, ref failed);
			Console.WriteLine(passed + " passed, " + failed + " failed");
			return failed;
		}

		private static void Run(ITest test, ref int passed, ref int failed)
		{
			if (test is TestSuite)
			{
				foreach (ITest t in ((TestSuite)test).m_kTests)
				{
					Run(t, ref passed, ref failed);
				}
				return;
			}

			TestCase testCase = (TestCase)test;
			try
			{
				testCase.Run();
				passed++;
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
				{
					e = e.InnerException;
				}
				failed++;
				Console.WriteLine("FAILED " + testCase.GetType().FullName + " (" + testCase.Name + "): "
					+ (e is AssertionFailedError ? "" : e.GetType().FullName + ": ") + e.Message);
				// The top stack lines below the Assertion calls
				int shown = 0;
				foreach (string line in (e.StackTrace == null ? "" : e.StackTrace).Split('\n'))
				{
					if (shown < 4 && line.IndexOf("NUnit.Framework.Assertion") < 0)
					{
						Console.WriteLine("  " + line.Trim());
						shown++;
					}
				}
			}
		}
	}
}
