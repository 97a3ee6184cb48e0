using System.Xml;

using GartaRa.Common.Utils;
using GartaRa.Common;

using GartaRa.Tools.SLED.Data;


namespace GartaRa.Tools.SLED.Tesla
{
    public class StatementExporterBase
    {
        private IDTable         m_idTable;

        private SLEDDoc         m_Document;

        public StatementExporterBase()
        {

        }

        //--------------------------------------------------------------------
        #region Public Properties
        public IDTable IDTable
        {
            get { return m_idTable; }
            set { m_idTable = value; }
        }


        public SLEDDoc Document
        {
            get { return m_Document; }
            set { m_Document = value; }
        }

        #endregion

        /// <summary>
        /// Returns true only for an ObjectParameter whose Item is non-null and has the "IsObject"
        /// trait. Any other parameter type, a missing Item or a missing trait gives false.
        /// </summary>
        protected bool ParameterIsObject(GartaRa.Tools.SLED.Data.Parameter value)
        {
            if (value is ObjectParameter)
            {
                ObjectParameter objectParam = (ObjectParameter)value;

                if (objectParam.Item != null)
                {
                    if (objectParam.Item.HasTrait("IsObject"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //--------------------------------------------------------------------
        #region Protected Methods
        /// <summary>
        /// constructs a &lt;template&gt; element containing a single &lt;name&gt; node
        /// and its respective text value.  the &lt;template&gt; element is prepended to
        /// the given kParent.
        /// </summary>
        protected void SerializeTemplateName( XmlNode kParent, string name )
        {
            // Prepending keeps the template first, even when parameter elements were already
            // appended to kParent.
            XmlHelper.PrependElementWithText(kParent, DataLabel.Template, name);
        }

        /// <summary>
        /// constructs a &lt;parameter&gt; element containing a &lt;name&gt; node
        /// and serializes the specific values types respectively.  the &lt;parameter&gt;
        /// element is appended to the given kParent.
        /// </summary>
        protected void SerializeParameter( XmlNode kParent, string name, Parameter value )
        {
            XmlElement paramElem = XmlHelper.AppendElement(kParent, DataLabel.Parameter);
            
            XmlHelper.SafeReplaceValue(paramElem, DataLabel.Name, name);
            // Passes the current IDTable, so it should be set before exporting. Nothing here
            // assigns it.
            ParameterValueExporter.SerializeParameter( paramElem, value, IDTable );
        }

        /// <summary>
        /// Because the underlying unit for number lists is 1 less than what is to be displayed.
        /// This serializes NumericParameters by subtracting 1 from the value
        /// </summary>
        protected void SerializeNumericParameterMinusOne(XmlNode kParent, string name, Parameter value) {
            // The value must be a NumericParameter, or the cast throws InvalidCastException. No
            // null check is made here.
            NumericParameter currentParamValue = (NumericParameter)value;
            XmlElement newChild = XmlHelper.AppendElement(kParent, DataLabel.Parameter);

            XmlHelper.SafeReplaceValue(newChild, DataLabel.Name, name);
            // The value is truncated to an int before 1 is subtracted. For example, 3.7 becomes 3
            // and is written as 2, and 0 is written as -1.
            XmlHelper.SafeReplaceValue(newChild, DataLabel.Value, (int)(currentParamValue.Value) - 1);
        }

        
        /// <summary>
        /// Writes a raw string value directly, without going through ParameterValueExporter.
        /// </summary>
        protected void SerializeParameterString(XmlNode kParent, string name, string sValue)
        {
            XmlElement paramElem = XmlHelper.AppendElement(kParent, DataLabel.Parameter);
            XmlHelper.SafeReplaceValue(paramElem, DataLabel.Name, name);
            XmlHelper.SafeReplaceValue(paramElem, DataLabel.Value, sValue);
        }
        #endregion

    }
}
