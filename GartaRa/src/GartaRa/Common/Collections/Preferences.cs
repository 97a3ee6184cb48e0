using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace GartaRa.Common.Collections
{
	/// <remarks>
	/// Application preferences: bool, int and XmlDocument values by name, read from and written
	/// to one XML file:
	/// &lt;Preferences&gt;&lt;Preference name="key" type="bool|int|xml"&gt;value&lt;/Preference&gt;...&lt;/Preferences&gt;
	/// </remarks>
	public class Preferences
	{
		private static Hashtable m_kValues = new Hashtable();

		private Preferences()
		{
		}

		/// <summary>
		/// Replaces all preferences with those in the file; a missing file leaves none.
		/// </summary>
		public static void Import(string filename)
		{
			m_kValues.Clear();
			if (!File.Exists(filename))
			{
				return;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(filename);
			foreach (XmlElement el in doc.DocumentElement.SelectNodes("Preference"))
			{
				string key = el.GetAttribute("name");
				switch (el.GetAttribute("type"))
				{
					case "bool":
						m_kValues[key] = XmlConvert.ToBoolean(el.InnerText);
						break;
					case "int":
						m_kValues[key] = XmlConvert.ToInt32(el.InnerText);
						break;
					case "xml":
						XmlDocument value = new XmlDocument();
						value.AppendChild(value.ImportNode(el.SelectSingleNode("*"), true));
						m_kValues[key] = value;
						break;
				}
			}
		}

		public static void Export(string filename)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Preferences");
			doc.AppendChild(root);
			foreach (DictionaryEntry entry in m_kValues)
			{
				XmlElement el = doc.CreateElement("Preference");
				el.SetAttribute("name", (string)entry.Key);
				if (entry.Value is bool)
				{
					el.SetAttribute("type", "bool");
					el.InnerText = XmlConvert.ToString((bool)entry.Value);
				}
				else if (entry.Value is int)
				{
					el.SetAttribute("type", "int");
					el.InnerText = XmlConvert.ToString((int)entry.Value);
				}
				else
				{
					el.SetAttribute("type", "xml");
					el.AppendChild(doc.ImportNode(((XmlDocument)entry.Value).DocumentElement, true));
				}
				root.AppendChild(el);
			}
			doc.Save(filename);
		}

		public static void Store(string key, bool value)
		{
			m_kValues[key] = value;
		}

		public static void Store(string key, int value)
		{
			m_kValues[key] = value;
		}

		public static void Store(string key, XmlDocument value)
		{
			m_kValues[key] = value;
		}

		/// <summary>
		/// The value stored under key, or def when there is none.
		/// </summary>
		public static void Retrieve(string key, out bool value, bool def)
		{
			object o = m_kValues[key];
			value = (o == null) ? def : (bool)o;
		}

		/// <summary>
		/// The value stored under key, or def when there is none.
		/// </summary>
		public static void Retrieve(string key, out int value, int def)
		{
			object o = m_kValues[key];
			value = (o == null) ? def : (int)o;
		}

		/// <summary>
		/// The value stored under key, or null when there is none.
		/// </summary>
		public static object Retrieve(string key)
		{
			return m_kValues[key];
		}
	}
}
