/*
 * Defines the template classes for statements, conditions, custom properties, enumerations and
 * extra type info, whose members carry XmlSerializer attributes that shape their XML form. A
 * StatementTemplate or ConditionTemplate becomes a live Statement or Condition through
 * CreateInstance, which asks each ParameterTemplate for a Parameter and then calls
 * UpdateGrammarChain on the result. ExternalXMLEnumeration fills its Options list when
 * PopulateOptions runs by reading other XML files. ExtraTypeInfo merges traits and custom
 * properties from a parent entry, and the two collections add typed and by-name access over
 * CollectionBase.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Schema
{
	#region Statements

	/// <summary>
	/// Describes one statement kind: its metadata, its parameter templates and its format and
	/// description strings, and builds Statement instances from them.
	/// </summary>
	public class StatementTemplate
	{
		#region Members

		//metadata
		public String Name;
		/// <summary>
		/// Namespace and DisplayedName start as empty strings rather than null because FullName
		/// compares them against String.Empty.
		/// </summary>
		public String Namespace=String.Empty;
		public String DisplayedName=String.Empty;
		public bool   Hidden=false;
		public bool   AdvancedOnly=false;


		private String m_Format;
		private String m_sDescription;
		private String m_sDeprecated=string.Empty;

		/// <summary>
		/// The item type tells XmlSerializer what the untyped ArrayList holds; each entry must be a
		/// ParameterTemplate, since the foreach in CreateInstance casts every item to that type.
		/// </summary>
		[XmlArrayItem( typeof( ParameterTemplate ) )]
		public ArrayList Parameters=new ArrayList();

		#endregion

		#region Constructors

		public StatementTemplate()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Uses DisplayedName when it is non-empty and Name otherwise, then prefixes Namespace and
		/// a dot when Namespace is non-empty; e.g. Namespace "Ai", Name "Wait", DisplayedName ""
		/// gives "Ai.Wait". It is derived, so it is not serialized.
		/// </summary>
		[XmlIgnore]
		public String FullName
		{
			get
			{
				String l_FullName;
				if(DisplayedName==String.Empty)
				{
					l_FullName=Name;
				}
				else
				{
					l_FullName=DisplayedName;
				}
				if(Namespace==String.Empty)
				{
					return l_FullName;
				}
				else
				{
					return Namespace+"."+l_FullName;
				}
			}
		}

		public String Format
		{
			get { return m_Format; }
			set { m_Format = value; }
		}

		public String Description
		{
			get { return m_sDescription; }
			set { m_sDescription = value; }
		}

		/// <summary>
		/// Holds the deprecation text; an empty string means the statement is not deprecated.
		/// </summary>
		public string Deprecation
		{
			get { return m_sDeprecated; }
			set { m_sDeprecated = value; }
		}

		/// <summary>
		/// True only when Deprecation is neither empty nor null; derived from it, so it is not
		/// serialized.
		/// </summary>
		[XmlIgnore]
		public bool Deprecated
		{
			get
			{ 
				return (m_sDeprecated != string.Empty) && (m_sDeprecated != null); 
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds one Parameter per ParameterTemplate in list order, keyed by that parameter's
		/// template name, and updates the grammar chain only after every parameter is in place.
		/// </summary>
		public virtual Statement CreateInstance()
		{
			Statement l_Statement=new Statement(this);
			foreach(ParameterTemplate p in Parameters)
			{
				Parameter l_Parameter=p.CreateInstance();
				l_Statement.Parameters.Add(l_Parameter.Template.Name,l_Parameter);
			}

			// Build the grammar text string.
			l_Statement.UpdateGrammarChain();

			return l_Statement;
		}

		/// <summary>
		/// Returns the bare Name, not FullName.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
		#endregion
	}
	#endregion

	#region Conditions

	/// <summary>
	/// Statement template whose instances are Condition objects, with an extra time-sensitivity
	/// flag.
	/// </summary>
	public class ConditionTemplate : StatementTemplate
	{
		#region members

		private bool m_bTimeSensitive=false;

		#endregion

		#region Constructors

		public ConditionTemplate()
		{
		}

		#endregion

		#region Properties

		public bool TimeSensitive
		{
			get { return m_bTimeSensitive; }
			set { m_bTimeSensitive = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Repeats the base steps but constructs a Condition; the base method is not called, so any
		/// change to instance building has to be made in both places.
		/// </summary>
		public override Statement CreateInstance()
		{
			Condition l_Statement=new Condition(this);
			foreach(ParameterTemplate p in Parameters)
			{
				Parameter l_Parameter=p.CreateInstance();
				l_Statement.Parameters.Add(l_Parameter.Template.Name,l_Parameter);
			}

			// Build the grammar text string.
			l_Statement.UpdateGrammarChain();

			return l_Statement;
		}

		#endregion
	}

	public class ConditionTemplateCollection : CollectionBase
	{
		public ConditionTemplateCollection()
		{
		}

		public ConditionTemplate this[int index]
		{
			get { return (ConditionTemplate)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Finds the first entry whose Name matches exactly. Get returns null when there is no
		/// match. Set replaces the matching entry, or does nothing when the name is absent, so it
		/// never adds an entry.
		/// </summary>
		public ConditionTemplate this[String name]
		{
			get 
			{ 
				int l_iIndex=IndexOfByName(name);
				if(l_iIndex==-1)
				{
					return null;
				}
				else
				{
					return this[l_iIndex];
				}
			}
			set 
			{ 
				int l_iIndex=IndexOfByName(name);
				if(l_iIndex!=-1)
				{
					this[l_iIndex]=value;
				}
			}	
		}

		/// <summary>
		/// Scans linearly and returns the index of the first entry with an equal Name, or -1; e.g.
		/// names [If, Wait, Wait] and "Wait" give 1.
		/// </summary>
		public int IndexOfByName(string name)
		{
			int l_iReturn=-1;
			int l_iCounter=0;

			foreach(ConditionTemplate val in InnerList) 
			{
				if(val.Name==name)
				{
					l_iReturn=l_iCounter;
					break;
				}
				l_iCounter++;
			}
			return l_iReturn;
		}

		public int Add(ConditionTemplate val) 
		{
			return List.Add(val);
		}

		public bool Contains(ConditionTemplate item) 
		{
			return List.Contains(item);
		}
	}
	#endregion

	#region CustomPropertyTemplate
	/// <summary>
	/// Describes a custom property by name, type name, editor type name and editor arguments, with
	/// a read-only flag that defaults to false.
	/// </summary>
	public class CustomPropertyTemplate
	{
		#region members

		private String	m_sName;
		private String	m_sTypeName;
		private String	m_sEditorTypeName;

		/// <summary>
		/// Serialized as an EditorArgs element that holds one Arg element per string.
		/// </summary>
		[XmlArray( "EditorArgs" ), XmlArrayItem( "Arg", typeof( String ))]
		public GartaRa.Common.Collections.StringCollection EditorArgs = new GartaRa.Common.Collections.StringCollection();
		bool m_bReadOnly = false;
		#endregion

		#region Constructors

		public CustomPropertyTemplate()
		{
		}
		#endregion

		#region Properties

		public String Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		/// <summary>
		/// The XML element for this property is named Type; the editor type below uses EditorType.
		/// </summary>
		[XmlElement( "Type" )]
		public String TypeName
		{
			get { return m_sTypeName; }
			set { m_sTypeName = value; }
		}

		[XmlElement( "EditorType" )]
		public String EditorTypeName
		{
			get { return m_sEditorTypeName; }
			set { m_sEditorTypeName = value; }
		}

		public bool ReadOnly
		{
			get { return m_bReadOnly; }
			set { m_bReadOnly = value; }
		}

		#endregion
	}
	#endregion

	#region CustomPropertyTemplateCollection
	public class CustomPropertyTemplateCollection : CollectionBase
	{
		public int Add(CustomPropertyTemplate value)
		{
			return List.Add(value);
		}

		public CustomPropertyTemplate this[int index]
		{
			get { return (CustomPropertyTemplate) List[index];}
			set { List[index] = value;}
		}

		/// <summary>
		/// Read-only lookup that returns the first entry whose Name equals name, or null if there
		/// is none; an entry with a null Name throws when the scan reaches it.
		/// </summary>
		public CustomPropertyTemplate this[string name]
		{
			get
			{
				foreach (CustomPropertyTemplate val in List)
				{
					if (val.Name.Equals(name))
					{
						return val;
					}
				}
				return null;
			}
		}

		public bool Contains(CustomPropertyTemplate item)
		{
			return List.Contains(item);
		}
		public void Remove(CustomPropertyTemplate item)
		{
			List.Remove(item);
		}
	}
	#endregion

	#region EnumerationTemplate
	/// <summary>
	/// A named list of option strings; the base PopulateOptions does nothing, so the options are
	/// the serialized Options list unless a subclass overrides it.
	/// </summary>
	public class EnumerationTemplate
	{
		#region Members

		private string 			m_sName;

		[XmlArrayItem( typeof( string ) )]
		public ArrayList Options= new ArrayList();

		#endregion

		#region Constructors

		public EnumerationTemplate()
		{
		}

		#endregion

		#region Properties

		public String Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		#endregion

		#region Methods

		public virtual void PopulateOptions()
		{
		}

		#endregion
	}
	#endregion

	#region FixedEnumeration
	/// <summary>
	/// Keeps the no-op PopulateOptions, so its options are exactly those listed in its serialized
	/// Options.
	/// </summary>
	public class FixedEnumeration : EnumerationTemplate
	{
		public FixedEnumeration()
		{
		}
	}
	#endregion

	#region ExternalXMLEnumeration
	/// <summary>
	/// Enumeration whose options come from external XML files: one file when Filter is empty,
	/// otherwise every file in a directory that matches Filter.
	/// </summary>
	public class ExternalXMLEnumeration : EnumerationTemplate
	{
		#region Members

		private string 			m_sSourcePath=string.Empty;
		private string 			m_sSourceFile=string.Empty;
		private string 			m_sFilter=string.Empty;
		private string 			m_sXPath=string.Empty;

		#endregion

		#region Constructors

		public ExternalXMLEnumeration()
		{
		}

		#endregion

		#region Properties

		public string SourcePath
		{
			get { return m_sSourcePath; }
			set { m_sSourcePath = value; }
		}
		public string SourceFile
		{
			get { return m_sSourceFile; }
			set { m_sSourceFile = value; }
		}
		public string Filter
		{
			get { return m_sFilter; }
			set { m_sFilter = value; }
		}
		public string XPath
		{
			get { return m_sXPath; }
			set { m_sXPath = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads one file and appends the value of the first child of each node that XPath selects
		/// under the root element. With XmlResolver set to null, external resources named in the
		/// document are not resolved. Only file-load and file-not-found errors are caught and
		/// written to the console; other exceptions, such as malformed XML, reach the caller.
		/// </summary>
		void AddOptions(string Filename)
		{
			XmlDocument l_Document=new XmlDocument();
			l_Document.XmlResolver=null;
			string l_sPrefix=String.Empty;
			try 
			{
				l_Document.Load(Filename);
	

				XmlNode l_Root=l_Document.DocumentElement;

				// Only for the SoundEffects enumeration, the text of the root's Name child becomes
				// a prefix: prefix Pack and node text Hit give the option Pack.Hit.
				if(Name.Equals("SoundEffects"))
				{
					XmlNode l_Node=l_Root.SelectSingleNode("Name");
					l_sPrefix=l_Node.FirstChild.Value;
				}

				XmlNodeList l_Nodes=l_Root.SelectNodes(XPath);

				if(!Name.Equals("SoundEffects"))
				{
					foreach(XmlNode xmlNode in (l_Nodes))
					{
						Options.Add(xmlNode.FirstChild.Value);
					}
				}
				else
				{
					foreach(XmlNode xmlNode in (l_Nodes))
					{
						Options.Add(l_sPrefix+"."+xmlNode.FirstChild.Value);
					}
				}
			} 
			catch (FileLoadException ex)
			{
                Console.WriteLine(ex.StackTrace + ex.Message);
			}
			catch (FileNotFoundException ex)
			{
                Console.WriteLine(ex.StackTrace + ex.Message);
			}		
		}

		/// <summary>
		/// Options is appended to and never cleared, so a second call adds the same entries again.
		/// With an empty Filter, the file path is App.TeslaDir and SourceFile joined by plain
		/// concatenation, with no separator inserted.
		/// </summary>
		public override void PopulateOptions()
		{
			if(Filter.Equals(string.Empty))
			{
				AddOptions(App.TeslaDir+SourceFile);
			}
			else
			{
				// The search directory is App.TeslaDir, extended by SourcePath through
				// Path.Combine when SourcePath is not empty; Filter is a file-name pattern for
				// GetFiles, such as *.xml.
				string sPath=App.TeslaDir;
				if(!SourcePath.Equals(string.Empty))
				{
					sPath=Path.Combine(sPath,SourcePath);
				}
				StringCollection l_processedFiles=new StringCollection();
				DirectoryInfo l_directory=new DirectoryInfo(sPath);

				foreach(FileInfo l_file in l_directory.GetFiles(Filter))
				{
					if(!l_processedFiles.Contains(l_file.FullName))
					{
						AddOptions(l_file.FullName);
					}
				}
			}
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Extra data for a named type: the type it extends, plus lists of trait names and
	/// custom-property names that InheritFrom can fill from a parent.
	/// </summary>
	public class ExtraTypeInfo
	{
		#region Members

		private string m_sTypeName = null;
		private string m_sBaseTypeName = string.Empty;

		[XmlArrayItem( "Trait", typeof( string ))]
		public ArrayList Traits = new ArrayList();


		[XmlArrayItem( "CustomProperty", typeof( string ))]
		public StringCollection CustomProperties = new StringCollection();

		#endregion

		#region Constructors
		public ExtraTypeInfo()
		{
		}
		#endregion

		#region Properties
		public string TypeName
		{
			get { return m_sTypeName; }
			set { m_sTypeName = value; }
		}

		/// <summary>
		/// Serialized under the element name Extends; it defaults to empty, while TypeName defaults
		/// to null.
		/// </summary>
		[XmlElement("Extends")]
		public string BaseTypeName
		{
			get { return m_sBaseTypeName; }
			set { m_sBaseTypeName = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Appends the parent's traits, then its custom properties, and skips any already present,
		/// so the child's own entries keep their order; e.g. child traits [A] and parent [A, B]
		/// give [A, B]. Only what the parent holds now is copied, so in a longer chain the parent
		/// must be merged with its own parent first for those entries to arrive here.
		/// </summary>
		public void InheritFrom(ExtraTypeInfo parent)
		{
			InheritTraits(parent);
			InheritCustomProperties(parent);
		}

		protected void InheritTraits(ExtraTypeInfo parent)
		{
			foreach (string trait in parent.Traits)
			{
				if (Traits.Contains(trait) == false)
				{
					Traits.Add(trait);
				}
			}
		}
		protected void InheritCustomProperties(ExtraTypeInfo parent)
		{
			foreach (string custom in parent.CustomProperties)
			{
				if (CustomProperties.Contains(custom) == false)
				{
					CustomProperties.Add(custom);
				}
			}
		}
		#endregion
	}
}
