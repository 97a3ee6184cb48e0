using System.Xml;
using System.Xml.Serialization;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Base class for statement parameter values. Subclasses supply Clone and the edit dialog; the
	/// reference, serialization and fixup hooks do nothing by default.
	/// </summary>
	public abstract class Parameter
	{
		#region Instance Construction and Destruction

		public Parameter()
		{
		}

		public Parameter(ParameterTemplate theTemplate)
		{
			m_Template = theTemplate;
		}

		#endregion


		#region Instance Variables

		private ParameterTemplate m_Template;
	
		/// <summary>
		/// Excluded from XmlSerializer output, so the template has to be assigned again after
		/// loading.
		/// </summary>
		[XmlIgnore]
		public ParameterTemplate Template
		{
			get { return m_Template; }
			set { m_Template = value; }
		}
		#endregion


		#region Instance Methods

		public abstract Parameter Clone();

		public virtual void RemoveReferencesTo(ITraitHolder th)
		{
		}
		
		public virtual void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
		}

		/// <summary>
		/// Get the dialog for this parameter
		/// </summary>
		public abstract System.Windows.Forms.Form GetDialog();

		public virtual void Serialize(XmlNode kParent)
		{
		}

		public virtual void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
		}

		/// <summary>
		/// Normally called by the parent statement (condition/action) after the statement has been unserialized.
		/// Null check the parameters and attempt to cast them to their appropriate classes
		/// </summary>
		public virtual void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
		}

		#endregion
	}
}
