/*
 * Tests TraitHolderGroup. A group reports the union of its members' traits and updates it as
 * members are added or removed, including members of nested groups. Each distinct trait is listed
 * once, and the group has "IsGroup" but not "IsObject". Adding the group to itself, directly or
 * through a subgroup, must throw ArgumentException. SetUp builds fresh empty groups and three
 * holders with traits {a,b}, {b,c} and none.
 */
using System;
using System.Collections.Generic;

using NUnit.Framework;

namespace GartaRa.Tools.SLED.Data.Test
{
	public class TraitHolderGroupTest : TestCase
	{
		private TraitHolderGroup m_Group;
		private TraitHolderGroup m_SubGroup;

		/// <summary>
		/// Each holder's name matches its field name, which is used by the lookup test.
		/// </summary>
		private TestTraitHolder m_Traits_AB;
		private TestTraitHolder m_Traits_BC;
		private TestTraitHolder m_Traits_None;

		public TraitHolderGroupTest( string name ) : base( name )
		{
		}

		protected override void SetUp()
		{
			m_Group = new TraitHolderGroup();
			m_SubGroup = new TraitHolderGroup();

			m_Traits_AB = new TestTraitHolder( "m_Traits_AB" );
			m_Traits_BC = new TestTraitHolder( "m_Traits_BC" );
			m_Traits_None = new TestTraitHolder( "m_Traits_None" );

			m_Traits_AB.Traits.Add( "a" );
			m_Traits_AB.Traits.Add( "b" );

			m_Traits_BC.Traits.Add( "b" );
			m_Traits_BC.Traits.Add( "c" );
		}

		protected override void TearDown()
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite( typeof( TraitHolderGroupTest ) );
				return suite;
			}
		}

		public void TestInheritTraits()
		{

			m_Group.Add( m_Traits_AB );
			Assertion.Assert( m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			// Only AB has been added so far, so "c" must be absent.
			Assertion.Assert( ! m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );
			Assertion.Assert( ! m_Group.HasTrait( "la dee da" ) );
			// The empty string must not count as a trait.
			Assertion.Assert( ! m_Group.HasTrait( "" ) );

			m_Group.Add( m_Traits_BC );

			Assertion.Assert( m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			Assertion.Assert( m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );

			m_Group.Add( m_Traits_None );

			Assertion.Assert( m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			Assertion.Assert( m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );

			m_Group.Remove( m_Traits_AB );

			// After AB is removed, "a" is gone because only AB had it, while "b" stays because BC
			// still supplies it.
			Assertion.Assert( ! m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			Assertion.Assert( m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );
		}

		public void TestEmptyGroup()
		{
			// An empty group still has one trait.
			Assertion.AssertEquals( 1, this.CountTraits( m_Group ) ); //IsGroup

			m_Group.Add( m_Traits_None );
			Assertion.AssertEquals( 1, this.CountTraits( m_Group ) ); //IsGroup

			// Adding and then removing AB must leave no traits from AB behind.
			m_Group.Add( m_Traits_AB );

			m_Group.Remove( m_Traits_AB );
			Assertion.AssertEquals( 1, this.CountTraits( m_Group ) ); //IsGroup
		}

		/// <summary>
		/// Counts the non-null names in a holder's trait list.
		/// </summary>
		private int CountTraits( ITraitHolder item )
		{
			int cnt = 0;
			foreach ( string tName in item.GetTraits( ) )
			{
				if ( tName != null )
				{
					cnt++;
				}
			}

			return cnt;
		}

		public void TestGroupComposition()
		{
			m_SubGroup.Add( m_Traits_AB );
			// AB is nested one level down and its traits must still reach the outer group.
			m_Group.Add( m_SubGroup );

			Assertion.Assert( m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			Assertion.Assert( ! m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );

			m_Group.Add( m_Traits_BC );

			Assertion.Assert( m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			Assertion.Assert( m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );

			// Removing the subgroup takes "a" away, but "b" remains through BC, which was added
			// directly.
			m_Group.Remove( m_SubGroup );

			Assertion.Assert( ! m_Group.HasTrait( "a" ) );
			Assertion.Assert( m_Group.HasTrait( "b" ) );
			Assertion.Assert( m_Group.HasTrait( "c" ) );
			Assertion.Assert( ! m_Group.HasTrait( "d" ) );

		}

		public void TestSelfAdding()
		{
			try
			{
				// Fail is reached only if Add does not throw, and its assertion exception is not
				// an ArgumentException, so the catch does not swallow it.
				m_Group.Add( m_Group );
				Assertion.Fail( "Should throw illegal argument exception" );
			}
			catch ( ArgumentException )
			{}
		}

		public void TestAddSubGroupWithSelf()
		{
			try
			{
				// The subgroup already contains the group, so adding it back makes a cycle; the
				// test passes if either Add throws ArgumentException.
				m_SubGroup.Add( m_Group );
				m_Group.Add( m_SubGroup );
				Assertion.Fail( "Should throw illegal argument exception" );

			}
			catch ( ArgumentException )
			{}
		}

		public void TestTraitListContents()
		{
			m_Group.Add( m_Traits_AB );
			m_Group.Add( m_Traits_BC );
			m_Group.Add( m_Traits_None );

			int a = 0;
			int b = 0;
			int c = 0;
			int other = 0;

			foreach ( string tName in m_Group.GetTraits() )
			{
				if ( tName == "a" )
				{
					a++;
				}
				else if ( tName == "b" )
				{
					b++;
				}
				else if ( tName == "c" )
				{
					c++;
				}
				else
				{
					other++; //should only be one - IsGroup trait
				}
			}

			// "b" comes from both AB and BC yet must be listed only once.
			Assertion.AssertEquals( 1, a );
			Assertion.AssertEquals( 1, b );
			Assertion.AssertEquals( 1, c );
			Assertion.AssertEquals( 1, other ); //as per above
		}

		public void TestTraitByName()
		{
			// Lookup on an empty group must return null.
			Assertion.AssertNull( m_Group.GetTraitHolderByName( "m_Traits_AB" ) );
			m_Group.Add( m_Traits_AB );

			ITraitHolder results = m_Group.GetTraitHolderByName( "m_Traits_AB" );

			Assertion.AssertNotNull( results );
			Assertion.AssertEquals( m_Traits_AB, results );
		}

		public void TestIsGroupTrait()
		{
			m_Group.Add( m_Traits_AB );
			m_Group.Add( m_Traits_BC );
			m_Group.Add( m_Traits_None );

			//Assert has trait
			Assertion.Assert( m_Group.HasTrait( "IsGroup" ) );

			//Assert appears in list only once
			int cnt = 0;
			foreach ( string trait in m_Group.GetTraits() )
			{
				if ( trait == "IsGroup" )
				{
					cnt++;
				}
			}

			Assertion.AssertEquals( 1, cnt );
		}

		public void TestNoIsObjectTrait()
		{
			m_Group.Add( m_Traits_AB );
			m_Group.Add( m_Traits_BC );
			m_Group.Add( m_Traits_None );

			//Assert doesn't have trait
			Assertion.Assert( ! m_Group.HasTrait( "IsObject" ) );

			//Assert that it does not appear in list
			int cnt = 0;
			// Every member reports "IsObject", so this shows the group does not pass that trait
			// through from its members.
			foreach ( string trait in m_Group.GetTraits() )
			{
				if ( trait == "IsObject" )
				{
					cnt++;
				}
			}

			Assertion.AssertEquals( 0, cnt );
		}
	}
}
