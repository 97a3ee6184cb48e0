/*
 * Checks that adding one Condition, built from the schema's first condition, to a new
 * BlockingConditionalNode leaves exactly one condition. SetUp loads the game schema from
 * App.TeslaDir before each run.
 */
using System;

using GartaRa;
using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Schema;
using NUnit.Framework;

namespace GartaRa.Tools.SLED.Data.Test
{
    public class ConditionalNodeTest : TestCase
    {
        GameSchema m_Schema;
        BaseConditionalNode m_BCN;

        public ConditionalNodeTest(string name) : base(name)
        { }

        protected override void SetUp()
        {
            m_Schema = GameSchema.LoadGameSchema(App.TeslaDir);
            m_BCN = new BlockingConditionalNode();
        }

        protected override void TearDown()
        { }

        public static ITest Suite
        {
            get
            {
                TestSuite suite = new TestSuite();
                suite.AddTest(new ConditionalNodeTest("test conditional node"));

                return suite;
            }
        }

        /// <summary>
        /// RunTest is overridden to call the single test directly, so the name given in Suite
        /// serves only as a label.
        /// </summary>
        protected override void RunTest()
        {
            TestAddConditions();
        }

        public void TestAddConditions()
        {
            // Needs a schema with at least one condition, or indexing at 0 fails.
            m_BCN.Conditions.Add(new Condition(m_Schema.Conditions[0]));

            Assertion.AssertEquals(m_BCN.Conditions.Count, 1);
        }


    }
}
