/*
 * Four parameter kinds for logic nodes, each holding one value: a float, a text, a variable name
 * and a global flag index. Each one copies itself by building a new instance with the same value.
 * Each opens a newly made editing dialog bound to itself, and stores its value as a single Value
 * child of the given XML node. Unserialize does nothing when given a null node, so the current
 * value survives.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for Parameter.
	/// </summary>

	/* 
	 * NumericParameter
	 */	
	public class NumericParameter : Parameter
	{
		public NumericParameter()
		{
		}

		public NumericParameter( float Value )
		{
			m_fValue = Value;
		}

		float m_fValue = 0;
		public float Value
		{
			get { return m_fValue; }
			set {m_fValue = value; }
		}

		public override Parameter Clone()
		{
			NumericParameter _p = new NumericParameter( m_fValue );
			return _p;
		}

		public override Form GetDialog() 
		{ 
			NumericParamDlg	dialog = new NumericParamDlg();
			dialog.EditObject = this;
			return dialog;
		}

		public override string ToString()
		{
			// Uses the default float formatting of the current culture, as Serialize does.
			return m_fValue.ToString();
		}

		#region -- serialization

		public override	void	Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Value.ToString() );
		}

		public override	void	Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			if( kParent != null )
			{
				// 0 is passed as the default, the same value a new NumericParameter starts with.
				Value = XmlHelper.GetFloatValue( kParent, DataLabel.Value, 0 );
			}
		}

		#endregion
	}

	/* 
	 * StringParameter
	 */	
	public class StringParameter : Parameter 
	{
		public StringParameter()
		{
			m_sValue = String.Empty;
		}

		public StringParameter( string Value )
		{
			// A null value is accepted, and ToString then shows "undefined".
			m_sValue = Value;
		}

		private string m_sValue = String.Empty;
		public string Value
		{
			get { return m_sValue; }
			set {m_sValue = value; }
		}

		public override Parameter Clone()
		{
			StringParameter _p = new StringParameter( m_sValue );
			return _p;
		}

		public override Form GetDialog() 
		{ 
			StringParamDlg	dialog = new StringParamDlg();
			dialog.EditObject = this;
			return dialog;
		}

		public override string ToString()
		{
			if( m_sValue!=null && m_sValue.Length > 0 )
				return m_sValue;
			else
				return "undefined";
		}

		#region -- serialization

		public override	void	Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Value );
		}

		public override	void	Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			if( kParent != null )
			{
				// Null is passed as the default here, unlike the empty string a new instance
				// starts with. ToString shows either one as "undefined".
				Value = XmlHelper.GetTextValue( kParent, DataLabel.Value, null );
			}
		}

		#endregion
	}

	/* 
	 * VariableParameter	-- this is a reference to a local variable
	 */	
	public class VariableParameter : Parameter
	{
		private string m_sValue;

		public VariableParameter()
		{
			m_sValue = String.Empty;
		}

		public VariableParameter( string Value )
		{
			m_sValue = Value;
		}

		public string Value	
		{
			get { return m_sValue; }
			set {m_sValue = value; }
		}

		public override Parameter Clone()
		{
			VariableParameter _p = new VariableParameter( m_sValue );
			return _p;
		}

		public override Form GetDialog() 
		{ 
			VariableParamDlg dialog = new VariableParamDlg();
			dialog.EditObject = this;
			return dialog;
		}

		public override string ToString()
		{
			if( m_sValue!=null && m_sValue.Length > 0 )
				return m_sValue;
			else
				return "undefined";
		}
		#region -- serialization

		public override	void	Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Value );
		}

		public override	void	Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			if( kParent != null )
			{
				// As in StringParameter, null is passed as the default, and ToString shows it as
				// "undefined".
				Value = XmlHelper.GetTextValue( kParent, DataLabel.Value, null );
			}
		}

		#endregion
	}

	/* 
	 * GlobalFlagParameter
	 */	
	public class GlobalFlagParameter : Parameter 
	{
		public GlobalFlagParameter()
		{
		}

		public GlobalFlagParameter( int val )
		{
			m_iValue = val;
		}

		/// <summary>
		/// ToString uses this as a position in App.GlobalVariables, so it must lie between 0 and
		/// that list's count minus one.
		/// </summary>
		int m_iValue = 0;
		public int Value
		{
			get { return m_iValue; }
			set {m_iValue = value; }
		}

		public override Parameter Clone()
		{
			GlobalFlagParameter _p = new GlobalFlagParameter( Value );
			return _p;
		}

		public override Form GetDialog() 
		{ 
			GlobalFlagParamDlg	dialog = new GlobalFlagParamDlg();
			dialog.EditObject = this;
			return dialog;
		}

		public override string ToString()
		{
			// Shows the name held at that position rather than the number, so renaming a global
			// changes the text shown without changing what is stored.
			return App.GlobalVariables[m_iValue].Name;
		}

		#region -- serialization

		public override	void	Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Value.ToString() );
		}

		public override	void	Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			if( kParent != null )
			{
				// 0 is passed as the default, which names the first global.
				Value = XmlHelper.GetIntValue( kParent, DataLabel.Value, 0 );
			}
		}

		#endregion
	}
}
