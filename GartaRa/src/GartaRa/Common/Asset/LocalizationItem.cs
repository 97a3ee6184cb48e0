/*
 * Holds one localized entry: its key, text, filename, speaker name and speaker index, with no
 * validation. LocalizationDatabase fills all five on load, treats a SpeakerIndex of 255 as no
 * speaker, and recomputes SpeakerIndex from Speaker when saving with speakers.
 */
namespace GartaRa.Common.Asset
{
	/// <summary>
	/// Summary description for LocalizationItem.
	/// </summary>
	public class LocalizationItem
	{
		private string m_sKey;
		private string m_sValue;
		private string m_sFilename;
		private string m_sSpeaker;
		private int m_iSpeakerIndex;

		public LocalizationItem()
		{ }

		/// <summary>
		/// Filename and Speaker stay null and SpeakerIndex stays 0.
		/// </summary>
		public LocalizationItem(string sKey, string sValue)
		{
			Key = sKey;
			Value = sValue;
		}

		public string Key
		{
			get
			{
				return m_sKey;
			}

			set
			{
				m_sKey = value;
			}
		}

		public string Value
		{
			get
			{
				return m_sValue;
			}

			set
			{
				m_sValue = value;
			}
		}

		public string Filename
		{
			get
			{
				return m_sFilename;
			}
			set
			{
				m_sFilename = value;
			}
		}

		public string Speaker
		{
			get
			{
				return m_sSpeaker;
			}
			set
			{
				m_sSpeaker = value;
			}
		}

		public int SpeakerIndex
		{
			get
			{
				return m_iSpeakerIndex;
			}
			set
			{
				m_iSpeakerIndex = value;
			}
		}
	}
}
