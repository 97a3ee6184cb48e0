using System;
using System.Text;
using System.Collections;
using System.Xml;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// A statement instance built from a template, holding its parameters.
	/// </summary>
	public class Statement : IStatement
	{
		/// <summary>
		/// The template used to define this instance. It's a member variable and not a property so as
		/// to not get serialized.
		/// </summary>
		private StatementTemplate m_Template;
		/// <summary>
		/// Neither flag is set by the constructor. They come from Unserialize or the property
		/// setters.
		/// </summary>
		private bool m_bDebugOnly;

		private bool m_bEnabled = true;

		/// <summary>
		/// Mapping of parameter names to Parameters
		/// </summary>
		/// <remarks>
		/// We should really make this public dictionary into a typed collection at some point,
		/// but to do that, we'll need to make the parameters public, so that the appropriate links
		/// can be set in the root SLED document for traversal and validation and such.
		/// </remarks>
		public Hashtable Parameters = new Hashtable();


		private ArrayList m_GrammarChain = new ArrayList();
		private StringBuilder m_Builder = new StringBuilder();

		public Statement(StatementTemplate Template)
		{
			m_Template = Template;
			// Reserves twice the format length up front, so ToString usually builds without
			// growing the buffer.
			m_Builder.EnsureCapacity(m_Template.Format.Length * 2);
		}

		/// <summary>
		/// The template used to define this instance.
		/// </summary>
		public StatementTemplate Template
		{
			get { return m_Template; }
		}

		/// <summary>
		/// When false, instances of the template are disabled
		/// </summary>
		public bool Enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		/// <summary>
		/// When true, this item is only operable in debug mode.
		/// </summary>
		public bool DebugOnly
		{
			get { return m_bDebugOnly; }
			set { m_bDebugOnly = value; }
		}

		public string Format
		{
			get { return m_Template.Format; }
		}

		public IEnumerable GrammarChain
		{
			get { return m_GrammarChain; }
		}

		public void UpdateGrammarChain()
		{
			m_GrammarChain.Clear();

			int iOffset = 0;

			int iSymbolStart = m_Template.Format.IndexOf('@', iOffset);
			while (iSymbolStart > -1)
			{
				m_GrammarChain.Add(m_Template.Format.Substring(iOffset, iSymbolStart - iOffset));

				// move over one
				iSymbolStart++;

				// find the last possible char for this parameter symbol
				int iSymbolEnd = m_Template.Format.IndexOfAny(TokenSeparators, iSymbolStart);

				// this means we're at the end
				if (iSymbolEnd == -1)
				{
					iSymbolEnd = m_Template.Format.Length;
				}

				// and start adding. The last one will add a null, but that's ok
				m_GrammarChain.Add(Parameters[m_Template.Format.Substring(iSymbolStart, iSymbolEnd - iSymbolStart)]);
				iOffset = iSymbolEnd;

				iSymbolStart = m_Template.Format.IndexOf('@', iOffset);
			}

			// concat the end
			m_GrammarChain.Add(m_Template.Format.Substring(iOffset));
		}

		/// <summary>
		/// Format the master format with the given parameters, returning a string that defines this statement.
		/// </summary>
		/// <remarks>
		/// This implementation uses the grammar chain established by the udpate-grammar chain function.
		/// </remarks>
		public override string ToString()
		{
			// The builder is reused between calls, so it is cleared before building the new
			// string.
			m_Builder.Remove(0, m_Builder.Length);
			foreach (object theObject in GrammarChain)
			{
				m_Builder.Append(theObject);
			}
			return m_Builder.ToString();
		}

		public void RemoveReferencesTo(ITraitHolder th)
		{
			foreach (DictionaryEntry ent in Parameters)
			{
				Parameter theParameter = (Parameter)ent.Value;
				theParameter.RemoveReferencesTo(th);
			}
		}

		public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			foreach (DictionaryEntry ent in Parameters)
			{
				Parameter theParameter = (Parameter)ent.Value;
				theParameter.ReplaceReferencesTo(primary, newcomer);
			}
		}

		public virtual void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Enabled, Enabled);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.DebugOnly, DebugOnly);
			XmlNode kParamsNode = XmlHelper.SafeCreateElement(kParent, DataLabel.Parameters);
			SerializeParameters(kParamsNode);
		}

		/// <summary>
		/// Writes one Parameter element per Hashtable entry, holding the key as Name plus the
		/// parameter's own data. Hashtable order is not fixed, so the element order can change from
		/// one save to the next.
		/// </summary>
		private void SerializeParameters(XmlNode kParent)
		{
			IDictionaryEnumerator theEnumerator = Parameters.GetEnumerator();

			// make sure we remove all existing children first or there'll just be more each time we save
			XmlHelper.SafeRemoveChildren(kParent, DataLabel.Parameter);

			while (theEnumerator.MoveNext())
			{
				XmlNode kParamNode = XmlHelper.AppendElement(kParent, DataLabel.Parameter);

				string Key = (string)theEnumerator.Key;
				XmlHelper.SafeReplaceValue(kParamNode, DataLabel.Name, Key);

				Parameter param = (Parameter)theEnumerator.Value;
				param.Serialize(kParamNode);
			}
		}

		public virtual void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			Enabled = XmlHelper.GetBoolValue(kParent, DataLabel.Enabled);
			DebugOnly = XmlHelper.GetBoolValue(kParent, DataLabel.DebugOnly);
			XmlNode kParamsNode = XmlHelper.SafeSelectElement(kParent, DataLabel.Parameters);
			UnserializeParameters(kParamsNode, depot);
		}

		/// <summary>
		/// Existing Parameters entries are filled from the XML by matching each template name
		/// against the Name element. XML parameters that have no entry are ignored.
		/// </summary>
		private void UnserializeParameters(XmlNode kParent, ObjectDepot depot)
		{
			IDictionaryEnumerator theEnumerator = Parameters.GetEnumerator();
			while (theEnumerator.MoveNext())
			{
				Parameter theParam = (Parameter)theEnumerator.Value;

				// The name is placed inside single quotes in the XPath, so a name containing a
				// quote would break the query. If nothing matches, kParamNode is null.
				XmlNode kParamNode = kParent.SelectSingleNode(DataLabel.Parameter + "[" + DataLabel.Name + " = '" + theParam.Template.Name + "']");
				theParam.Unserialize(kParamNode, depot);
			}
		}

		/// <summary>
		/// Runs after everything has loaded, so each parameter can resolve references to objects
		/// stored in the depot.
		/// </summary>
		public virtual void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			IDictionaryEnumerator theEnumerator = Parameters.GetEnumerator();
			while (theEnumerator.MoveNext())
			{
				Parameter theParam = (Parameter)theEnumerator.Value;
				theParam.FixupRefs(doc, depot);
			}
		}

		static char[] TokenSeparators = new char[] { ' ', '\"', '.' };
	}
}
