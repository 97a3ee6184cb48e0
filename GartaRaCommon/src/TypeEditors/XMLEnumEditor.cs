/*
 * Fills a drop-down list from an XML file: XPath selects the display names and an optional
 * ValueXPath selects matching stored values. Names and values are paired by position into two
 * lookup tables, so the property stores the value while the list shows the name. Without
 * ValueXPath, or for a name with no paired value, the shown text itself is stored.
 */
using System;
using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
    /// <summary>
    /// Summary description for XMLEnumEditor.
    /// </summary>
    public class XMLEnumEditor : EnumEditorBase, ITypeEditor
	{
		string		m_sFilename = String.Empty;
		string		m_sXPath = String.Empty;
		string		m_sValueXPath = String.Empty;

		System.Collections.Hashtable	m_TextToValueTable = new System.Collections.Hashtable();
		System.Collections.Hashtable	m_ValueToTextTable = new System.Collections.Hashtable();

		#region Constructor(s)

		public XMLEnumEditor( string filename, string XPath )
		{
			m_sFilename = filename;
			m_sXPath = XPath;
		}

		public XMLEnumEditor( string filename, string XPath, string valueXPath ) : this( filename, XPath )
		{
			this.ValueXPath = valueXPath;
		}

		protected string Filename
		{
			get { return m_sFilename; }
			set { m_sFilename = value; }
		}

		protected string XPath
		{
			get { return m_sXPath; }
			set { m_sXPath = value; }
		}

		protected string ValueXPath
		{
			get { return m_sValueXPath; }
			set { m_sValueXPath= value; }
		}

		#endregion

		#region Populating Control

		protected override void PopulateEnumOptions()
		{
			// The empty first item lets the user choose no entry; selecting it stores the empty
			// string unless some name is empty.
			EditControl.Items.Add( String.Empty );

			System.Xml.XmlDocument	xmlDoc = new System.Xml.XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load( m_sFilename );

			System.Xml.XmlNode root = xmlDoc.DocumentElement;
            
			System.Xml.XmlNodeList	nlNames = root.SelectNodes( m_sXPath );
            
			if ( ValueXPath != String.Empty )
			{
				System.Xml.XmlNodeList	nlValues = root.SelectNodes( ValueXPath );
				// Pairs stop at the shorter list: 3 names and 2 values map only the first two; Add
				// throws on a repeated name or value.
				for ( int i = 0; i < nlNames.Count && i < nlValues.Count; i++ )
				{
					m_TextToValueTable.Add( nlNames[i].FirstChild.Value, nlValues[i].FirstChild.Value );
					m_ValueToTextTable.Add( nlValues[i].FirstChild.Value, nlNames[i].FirstChild.Value );
				}
			}

			foreach ( System.Xml.XmlNode node in nlNames )
			{
				// Each selected node needs a first child, whose Value supplies the item text.
				EditControl.Items.Add( node.FirstChild.Value );
			}
		}
		#endregion

		#region Populating and Extracting Control Values
		protected override void PopulateControlValues()
		{
			if ( EditProperty.Value != null )
			{
				if ( m_ValueToTextTable.ContainsKey( EditProperty.Value.ToString() ) )
				{
					EditControl.SelectedItem = m_ValueToTextTable[EditProperty.Value.ToString()];
				}
				else
				{
					EditControl.SelectedItem = EditProperty.Value.ToString();
				}
			}
		}

		protected override void ExtractControlValues()
		{
			if ( EditControl.SelectedItem != null && m_TextToValueTable.ContainsKey( EditControl.SelectedItem ) )
			{
				EditProperty.Value = m_TextToValueTable[EditControl.SelectedItem];
			}
			else
			{
				EditProperty.Value = EditControl.SelectedItem;
			}
		}

		#endregion

    } // class
} // namespace
