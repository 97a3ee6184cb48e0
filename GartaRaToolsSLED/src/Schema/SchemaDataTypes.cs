/*
 * Defines the schema types that drive the editor. Game-specific types are resolved by type name
 * through reflection, and their editor and data objects are created from parameterless
 * constructors. Object categories carry trait and custom-property lists. Object types merge their
 * category's lists with extra per-type info into their own lists, which they rebuild after
 * deserialization. Parameter templates hold a prototype Parameter that is cloned for each new
 * instance. The typed collections wrap CollectionBase and add lookup by name that returns the
 * first match, or null when nothing matches.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

using GartaRa.Common.Collections;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Schema
{
	#region GameSpecificType
	public class GameSpecificType
	{
		private string m_sName;
		private string m_sEditor;
		private string m_sData;

		#region Properties
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public string Editor
		{
			get { return m_sEditor; }
			set { m_sEditor = value; }
		}

		public string Data
		{
			get { return m_sData; }
			set { m_sData = value; }
		}
		#endregion

		public GameSpecificType()
		{
		}

		/// <summary>
		/// Returns null in three cases: the Editor type cannot be resolved, it has no public
		/// parameterless constructor, or its constructor throws. A throw inside the constructor
		/// arrives wrapped in TargetInvocationException, so the inner message is the one shown to
		/// the user.
		/// </summary>
		public GameSpecificEditor CreateEditorInstance()
		{
			ConstructorInfo ci = GetEditorConstructor();
			if ( ci != null )
			{
				try
				{
					return (GameSpecificEditor)ci.Invoke( null );
				}
				catch ( TargetInvocationException tie )
				{
					System.Windows.Forms.MessageBox.Show( tie.InnerException.Message, "Error creating Editor" );
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike CreateEditorInstance, this catches nothing, so an exception from the data type's
		/// constructor reaches the caller.
		/// </summary>
		public ICloneable CreateDataInstance()
		{
			ConstructorInfo ci = GetDataConstructor();

			if ( ci != null )
			{
				return (ICloneable)ci.Invoke( null );
			}
			return null;
		}

		/// <summary>
		/// Type.GetType resolves only assembly-qualified names, or names in the calling assembly or
		/// the core library, so Editor must be written in one of those forms.
		/// GetConstructor(Type.EmptyTypes) looks only for a public parameterless instance
		/// constructor.
		/// </summary>
		public ConstructorInfo GetEditorConstructor()
		{
			Type type = Type.GetType( Editor );
			if ( type == null )
			{
				return null;
			}

			return type.GetConstructor( Type.EmptyTypes );
		}

		public ConstructorInfo GetDataConstructor()
		{
			Type type = Type.GetType( Data );
			if ( type == null )
			{
				return null;
			}

			return type.GetConstructor( Type.EmptyTypes );
		}

	}	// class GameSpecificType
	#endregion

	#region GameSpecificTypeCollection
	public class GameSpecificTypeCollection : System.Collections.CollectionBase
	{
		#region Accessors
		public GameSpecificType this[int index] 
		{
			get { return (GameSpecificType) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Compares names with ordinal, case-sensitive Equals and returns the first match in list
		/// order.
		/// </summary>
		public GameSpecificType this[string name]
		{
			get
			{
				foreach ( GameSpecificType gameSpecific in List )
				{
					if ( gameSpecific.Name.Equals( name ) )
					{
						return gameSpecific;
					}
				}
				return null;
			}
		}
		#endregion

		#region Public methods
		public int Add( GameSpecificType val ) 
		{
			return List.Add( val );
		}
		#endregion

		#region Aggregates
		public bool Contains( GameSpecificType item ) 
		{
            return List.Contains(item);
		}
		#endregion
    }
	#endregion	// GameSpecificTypeCollection

	#region ObjectCategory
	public class ObjectCategory
	{
		/// <summary>
		/// Shared sentinel category that stands for "no category". XmlIgnore keeps it out of
		/// serialized output.
		/// </summary>
		[XmlIgnore()]
		public static ObjectCategory None;

		static ObjectCategory()
		{
			None = new ObjectCategory();
			None.Name = "EmptyCategory";
		}

		private string m_sName = string.Empty;
		/// <summary>
		/// Serialized under the element name "Extends".
		/// </summary>
		[XmlElement(ElementName = "Extends")]
		public string BaseCategoryName
		{
			get { return m_sBaseCategoryName; }
			set { m_sBaseCategoryName = value; }
		}
		private string m_sBaseCategoryName = string.Empty;
		[XmlArrayItem(Type = typeof(String), ElementName = "Trait")]
		public ArrayList Traits = new ArrayList();
		[XmlArrayItem(Type = typeof(String), ElementName = "CustomProperty")]
		public StringCollection CustomProperties = new StringCollection();

		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public ObjectCategory()
		{
		}

		/// <summary>
		/// Appends each parent trait not already present, keeping the parent's order. Existing
		/// entries and CustomProperties are left alone. For example, own [A] with parent [B, A, C]
		/// gives [A, B, C].
		/// </summary>
		public void InheritTraits( ObjectCategory parent )
		{
			foreach ( string trait in parent.Traits )
			{
				if ( !Traits.Contains( trait ) )
				{
					Traits.Add( trait );
				}
			}
		}

	}	// class ObjectCategory
    #endregion

    #region ObjectType
    public class ObjectType
	{
		#region Instance data
		/// <summary>
		/// Static, so a single selection is shared by every ObjectType and every caller.
		/// </summary>
		private static ObjectType m_kCurrentSelectedType;
		public static ObjectType CurrentlySelectedType
		{
			get { return m_kCurrentSelectedType; }
			set { m_kCurrentSelectedType = value; }
		}

		private string m_sName;
		private string m_sNamespace;
		private string m_sSDXFile = string.Empty;
		private StringCollection m_TextureSets = new StringCollection();
		private ExtraTypeInfo m_ExtraTypeInfo = null;
		private ObjectCategory m_kCategory;

		private ArrayList m_Traits = new ArrayList();
		private StringCollection m_CustomProperties = new StringCollection();
		#endregion

		#region Properties
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public override string ToString()
		{
			return ( m_sName == null )? "(unnamed)" : m_sName;
		}
		
		public string Namespace
		{
			get { return m_sNamespace; }
			set { m_sNamespace = value; }
		}

		public string SDXFile
		{
			get { return m_sSDXFile; }
			set { m_sSDXFile = value; }
		}

		public ObjectCategory Category
		{
			get { return m_kCategory; }
			set { m_kCategory = value; }
		}

		/// <summary>
		/// Getter-only, but the returned collection is mutable and is edited in place.
		/// </summary>
		public StringCollection TextureSets
		{
			get { return m_TextureSets; }
		}

		public ExtraTypeInfo ExtraTypeInfo
		{
			get { return m_ExtraTypeInfo; }
			set { m_ExtraTypeInfo = value; }
		}

		public ArrayList Traits
		{
			get { return m_Traits; }
		}

		public StringCollection CustomProperties
		{
			get { return m_CustomProperties; }
		}
		#endregion

		#region Constructor
		public ObjectType()
		{
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Must run after Category and ExtraTypeInfo are assigned. It rebuilds Traits and
		/// CustomProperties from those two sources, so values added directly to the lists are lost.
		/// </summary>
		public void PostUnserializeProcessing()
		{
			RepopulateTraits();
			RepopulateCustomProperties();
		}
		#endregion

		#region Private methods
		private void RepopulateTraits()
		{
			// Clearing first lets repeated calls rebuild the list rather than accumulate. Category
			// entries come before extra-info entries, and duplicates are kept: category [A, B]
			// plus extra [B, C] gives [A, B, B, C].
			m_Traits.Clear();
			if ( m_kCategory != null )
			{
				foreach ( string sTrait in m_kCategory.Traits )
				{
					m_Traits.Add( sTrait );
				}
			}
			if ( m_ExtraTypeInfo != null )
			{
				foreach ( string sTrait in m_ExtraTypeInfo.Traits )
				{
					m_Traits.Add( sTrait );
				}
			}
		}

		private void RepopulateCustomProperties()
		{
			m_CustomProperties.Clear();
			if ( m_kCategory != null )
			{
				foreach ( string sCustomProperty in m_kCategory.CustomProperties )
				{
					m_CustomProperties.Add( sCustomProperty );
				}
			}
			if ( m_ExtraTypeInfo != null )
			{
				foreach ( string sCustomProperty in m_ExtraTypeInfo.CustomProperties )
				{
					m_CustomProperties.Add( sCustomProperty );
				}
			}
		}
		#endregion
	}	// class ObjectType
	#endregion	// ObjectType
	#region ObjectTypeCollection
	public class ObjectTypeCollection : System.Collections.CollectionBase 
	{
		public int Add( ObjectType value ) 
		{
			return List.Add( value );
		}

		public void Remove( ObjectType value ) 
		{
			List.Remove( value );
		}

		public ObjectType this[ int index ]  
		{
			get 
			{ 
				return ( ObjectType ) List[index]; 
			}
			set 
			{ 
				List[index] = value; 
			}
		}

		#region Aggregates
		public bool Contains( ObjectType item ) 
		{
            return List.Contains(item);
        }
		#endregion
	}


	#endregion	// ObjectTypeCollection

	#region ParameterTemplate
	public class ParameterTemplate
	{
		private string m_sName;
		private string m_sDescription;
		private bool   m_bCanBeBlank = false;

		/// <summary>
		/// Each XmlElement maps one Parameter subclass to its own element name, so XmlSerializer
		/// can write and read the polymorphic Prototype field.
		/// </summary>
		[XmlElement(typeof(NumericParameter))]
		[XmlElement(typeof(AirfieldParameter))]
		[XmlElement(typeof(EnumerationParameter))]
		[XmlElement(typeof(StringParameter))]
		[XmlElement(typeof(ObjectParameter))]
		[XmlElement(typeof(GoalParameter))]
		[XmlElement(typeof(GlobalFlagParameter))]
		[XmlElement(typeof(VariableParameter))]
		[XmlElement(typeof(GameSpecificParameter))]
		public Parameter Prototype;

		#region Properties
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public string Description
		{
			get { return m_sDescription; }
			set { m_sDescription = value; }
		}

		public bool CanBeBlank
		{
			get { return m_bCanBeBlank; }
			set { m_bCanBeBlank = value; }
		}

		#endregion

		#region Constructors
		/// <summary>
		/// The parameterless constructor is the one XmlSerializer uses; it gives the template the
		/// placeholder name "undefined".
		/// </summary>
		public ParameterTemplate()
		{
			m_sName = "undefined";
		}

		public ParameterTemplate( string sName )
		{
			m_sName = sName;
		}
		#endregion

		#region Public methods
		public override string ToString()
		{
			return "undefined parameter";
		}
		/// <summary>
		/// Creates an instance of a Parameter of the type specified by the 
		/// Prototype member.  The resulting Parameter has its 'Template'
		/// property set to this.
		/// </summary>
		public virtual Parameter CreateInstance()
		{
			// Prototype must already be set, by deserialization or by code. Each call returns
			// whatever Clone produces, so separate instances can carry separate values.
			Parameter p = Prototype.Clone();
			p.Template = this;
			return p;
		}
		#endregion

	}	// class ParameterTemplate
	#endregion	// ParameterTemplate
	
	#region StatementTemplateCollection
	public class StatementTemplateCollection : System.Collections.CollectionBase 
	{
		#region Accessors
		public StatementTemplate this[int index] 
		{
			get { return (StatementTemplate) List[index]; }
			set { List[index] = value; }
		}

		public StatementTemplate this[string name] 
		{
			get
			{
				int index = IndexOfByName( name );
				if ( index == -1 )
				{
					return null;
				}
				return this[index];
			}

			// When no template has that name, the setter does nothing and does not add one.
			set
			{
				int index = IndexOfByName( name );
				if ( index != -1 )
				{
					this[index] = value;
				}
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Linear scan that returns the position of the first template whose Name equals name, or
		/// -1. nFoo counts the position: for names [A, B, C], "B" returns 1.
		/// </summary>
		public int IndexOfByName( string name )
		{
			int nIndex = -1;
			int nFoo = 0;
			foreach ( StatementTemplate cur in List )
			{
				if ( cur.Name == name )
				{
					nIndex = nFoo;
					break;
				}
				++nFoo;
			}
			return nIndex;
		}

		public int Add( StatementTemplate val ) 
		{
			return List.Add( val );
		}
		#endregion

		#region Aggregates
		public bool Contains( StatementTemplate item ) 
		{
			return List.Contains( item );
		}
		#endregion
	}	// class StatementTemplateCollection
	#endregion	// StatementTemplateCollection
}
