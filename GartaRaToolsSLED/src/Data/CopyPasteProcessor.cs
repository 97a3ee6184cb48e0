/*
 * Readies copied XML data nodes under kParent for pasting into a document. It renames each node so
 * its name is unique in the target logic. It then rewrites the member names in each node's outputs
 * from old names to new ones, and drops any member whose name has no entry. Last, it shifts every
 * node so that the smallest X and smallest Y land on the requested offset. PrepareForPasting runs
 * these steps in a fixed order, and the name table is shared by the first two.
 */
using System.Xml;

using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class CopyPasteProcessor
	{

		//Assumption: nodes must have been added to target document already
		public void PrepareForPasting( XmlNode kParent, SLEDDoc doc, int xOffset, int yOffset )
		{
			// Maps each node's pre-paste name to its new unique name; it is filled by renaming and
			// read when the output references are rewritten.
			StringTable nameMappingTable = new StringTable();

			// Renaming must run first, because ReplaceOutputNames can only translate names that
			// this step has already recorded in the table.
			this.AssignUniqueNames( kParent, doc.Logic, nameMappingTable );
			this.ReplaceOutputNames( kParent, nameMappingTable );

			int xMin;
			int yMin;

			// Example: nodes at (120,40) and (200,90) with offset (10,10) give a minimum of
			// (120,40) and a delta of (-110,-30), so the nodes end at (10,10) and (90,70).
			this.CalculateMinimumXY( kParent, out xMin, out yMin );
			this.MoveAllNodes( kParent, xOffset - xMin, yOffset - yMin );
		}


		#region Node name-related
		/// <summary>
		/// Gives each pasted data node a new name from MakeUniqueNodeName and records the
		/// old-to-new pair in the table.
		/// </summary>
		private void AssignUniqueNames( XmlNode kParent, GameLogic logic, StringTable nameMappingTable )
		{
			StringCollection savedNames = new StringCollection();
			XmlNodeList nodes = kParent.SelectNodes( DataLabel.DataNode );
			string oldName;
			string newName;

			foreach ( XmlNode node in nodes )
			{
				oldName = XmlHelper.GetTextValue( node, DataLabel.Name, "unnamed" );
				// The names already handed out in this pass are passed with each request, along
				// with the logic itself.
				newName = logic.MakeUniqueNodeName( oldName, savedNames );

				savedNames.Add( newName );
				XmlHelper.SafeReplaceValue( node, DataLabel.Name, newName );

				// If two pasted nodes share an old name, the later node's new name overwrites the
				// earlier entry.
				nameMappingTable[oldName] = newName;

			}
		}

		/// <summary>
		/// Rewrites output member names to the new names, and removes any member whose old name has
		/// no entry in the table.
		/// </summary>
		private void ReplaceOutputNames( XmlNode kParent, StringTable nameMappingTable )
		{
			XmlNodeList nodes = kParent.SelectNodes( DataLabel.DataNode );

			foreach ( XmlNode node in nodes )
			{
				try
				{
					// A node with no outputs element throws ElementNotFoundException here and is
					// skipped by the catch below.
					XmlElement kOutputs = XmlHelper.SafeSelectElement( node, DataLabel.Outputs );
					XmlNodeList outputList = kOutputs.SelectNodes( DataLabel.Output );

					foreach ( XmlNode output in outputList )
					{
						XmlNodeList memberNodes = output.SelectNodes( DataLabel.MemberName );

						foreach ( XmlNode member in memberNodes )
						{
							string oldName = member.FirstChild.InnerText;
							// A null result means the member names a node that was not renamed in
							// this paste, so it is removed instead of renamed.
							string newName = nameMappingTable[oldName];

							if ( newName != null )
							{
								member.FirstChild.InnerText = newName;
							}
							else
							{
								output.RemoveChild( member );
							}

						}
					}
				}
				catch ( ElementNotFoundException )
				{
					//ignore - no outputs specified
				}
			}
		}

		#endregion


		#region Move nodes to paste location related
		/// <summary>
		/// Finds the smallest X and the smallest Y separately; they can come from different nodes.
		/// </summary>
		private void CalculateMinimumXY( XmlNode kParent, out int minX, out int minY )
		{
			// Both values start at 5000, so coordinates of 5000 or more never lower them, and with
			// no nodes the result stays (5000,5000).
			minX = 5000;
			minY = 5000;

			XmlNodeList nodes = kParent.SelectNodes( DataLabel.DataNode );
			foreach ( XmlNode node in nodes )
			{
				int x = XmlHelper.GetIntValue( node, DataLabel.X );
				int y = XmlHelper.GetIntValue( node, DataLabel.Y );

				if ( x < minX )
				{
					minX = x;
				}

				if ( y < minY )
				{
					minY = y;
				}
			}
		}

		private void MoveAllNodes( XmlNode kParent, int xDelta, int yDelta )
		{
			XmlNodeList nodes = kParent.SelectNodes( DataLabel.DataNode );

			foreach ( XmlNode node in nodes )
			{
				int x = XmlHelper.GetIntValue( node, DataLabel.X );
				int y = XmlHelper.GetIntValue( node, DataLabel.Y );
				XmlHelper.SafeReplaceValue( node, DataLabel.X, x + xDelta );
				XmlHelper.SafeReplaceValue( node, DataLabel.Y, y + yDelta );
			}
		}
		#endregion
	}
}
