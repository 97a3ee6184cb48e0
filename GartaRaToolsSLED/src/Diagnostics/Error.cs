namespace GartaRa.Tools.SLED.Diagnostics
{
	/// <summary>
	/// One message for the user, with how severe it is.
	/// </summary>
	public class Error
	{
		/// <summary>
		/// Lower values are more severe; anything at or below C_Error counts as an error.
		/// </summary>
		public enum SeverityType
		{
			B_Critical = 1,
			C_Error = 2,
			D_Warning = 3
		}

		private string			m_sMessage = string.Empty;
		private SeverityType	m_eSeverity = SeverityType.C_Error;

		public Error()
		{
		}

		public Error( string message, SeverityType severity )
		{
			m_sMessage = message;
			m_eSeverity = severity;
		}

		public string Message
		{
			get { return m_sMessage; }
			set { m_sMessage = value; }
		}

		public SeverityType Severity
		{
			get { return m_eSeverity; }
			set { m_eSeverity = value; }
		}

		public override string ToString()
		{
			return m_sMessage;
		}
	}
}
