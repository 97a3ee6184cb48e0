/*
 * Holds a 4-by-4 table of team relationships and one insignia int per team, and moves both to and
 * from XML. Serialize writes one From element per team holding its insignia and four To texts;
 * Unserialize reads that layout back by position.
 */
using System;
using System.Xml;

using GartaRa.Common.Utils;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Summary description for TeamInfo.
	/// </summary>
	public class TeamInfo
	{
		/// <summary>
		/// Any value outside the three members yields an error marker string, which
		/// GetRelationshipFromString reads back as NEUTRAL.
		/// </summary>
		public static string GetRelationshipString( Relationship r )
		{
			switch( r )
			{
				case Relationship.FRIENDLY: return "Friendly";
				case Relationship.ENEMY:    return "Enemy";
				case Relationship.NEUTRAL:  return "Neutral";
			}

			return "ERROR IN TeamInfo.GetRelationshipString";
		}
		/// <summary>
		/// Matching is exact and case-sensitive; unrecognised text becomes NEUTRAL, and a null
		/// string throws.
		/// </summary>
		public static Relationship GetRelationshipFromString( string s)
		{
			if (s.Equals("Friendly"))
				return Relationship.FRIENDLY;

			else if (s.Equals("Enemy"))
				return Relationship.ENEMY;

			return Relationship.NEUTRAL;
		}

		/// <summary>
		/// Indexed [from, to] and not kept symmetric; entries start as FRIENDLY, the enum's zero
		/// value.
		/// </summary>
		private Relationship[,]	RelationshipTable = new TeamInfo.Relationship[4,4];

		public TeamInfo()
		{
		}

		/// <summary>
		/// Team indices must be 0 to 3, or the array access throws.
		/// </summary>
		public Relationship GetRelationship( int iFrom, int iTo )
		{
			return RelationshipTable[iFrom,iTo];
		}
		public void SetRelationship( int iFrom, int iTo, Relationship r )
		{
			RelationshipTable[iFrom,iTo] = r;
		}
		
        private int[] m_aeInsigniaFlags = new int[4];

		#region ISLEDSerializable Members

		/// <summary>
		/// Existing children are removed first so repeated saves don't pile up duplicate elements.
		/// </summary>
		public void Serialize(XmlNode kParent)
		{			
			//	Remove a team element's children:
			kParent.RemoveAll();

			//	Serialize teams
			for (int iFromTeam = 0; iFromTeam < 4; ++iFromTeam)
			{
				//	Create team
				XmlElement eTeam = XmlHelper.AppendElement( kParent, DataLabel.From );

				//  Create insignia children
				XmlHelper.SafeReplaceValue(eTeam, DataLabel.InsigniaFlag, GetInsignia(iFromTeam));
                
				//	Loop thru each affiliation
				for (int iToTeam = 0; iToTeam < 4; ++iToTeam)
				{
					//	Create relationship
					XmlHelper.AppendElementWithText( eTeam,
						DataLabel.To,
						GetRelationshipString( GetRelationship(iFromTeam,iToTeam) )
					);
				}
			}
		}
        public void Unserialize(XmlNode kParent, ObjectDepot depot)
        {
            //	Loop thru each team
            XmlNodeList kFromNodes = kParent.SelectNodes(DataLabel.From);

            // Expects four From nodes, each with four To nodes whose first child holds text; fewer
            // makes the indexing or the SelectNodes call throw.
            for (int iFromTeam = 0; iFromTeam < 4; ++iFromTeam)
            {
                int iInsignia = XmlHelper.GetIntValue( kFromNodes[iFromTeam], DataLabel.InsigniaFlag, 0) ;
                SetInsignia(iFromTeam, iInsignia);

                //	Loop thru each 'to' relationship
                XmlNodeList kToNodes = kFromNodes[iFromTeam].SelectNodes(DataLabel.To);

                for (int iToTeam = 0; iToTeam < 4; ++iToTeam)
                {
                    SetRelationship(
                        iFromTeam,
                        iToTeam,
                        TeamInfo.GetRelationshipFromString(kToNodes[iToTeam].FirstChild.Value)
                        );
                }
            }
        }
        /// <summary>
        /// Nothing to resolve, since the data is only ints and enum values.
        /// </summary>
        public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			
        }

        public string SuggestedName
        {
            get
            { return DataLabel.TeamInfo;}
        }

        public enum Relationship
        {
            FRIENDLY,
            NEUTRAL,
            ENEMY
        }

        public int GetInsignia(int ucTeam)
        {
            return m_aeInsigniaFlags[ucTeam];
        }
        public void SetInsignia(int ucTeam, int ucInsignia)
        {
            m_aeInsigniaFlags[ucTeam] = ucInsignia;
        }
        #endregion
    }
}
