/*
 * Glyph records where one character sits on a bitmap page: its rectangle, the page index and a
 * baseline offset. Glyphs order themselves by character code. Serialize writes each value as a
 * child element through XmlHelper, and Unserialize reads the same element names back, using zero
 * or an empty rectangle for any that are missing.
 */
using System;
using System.Xml;
using System.Drawing;
using GartaRa.Common.Utils;

namespace GartaRa.Common
{
	/// <summary>
	/// Summary description for Glyph.
	/// </summary>
	public class Glyph : IComparable
	{
		private Rectangle	m_kBounds;
		private int			m_iBitmap;
		private int			m_iBaseline		= 0;
		private char		m_cValue;

		public Glyph(char cValue, Rectangle kBounds, int iBitmap)
		{
			m_kBounds		= kBounds;
			m_cValue		= cValue;
			m_iBitmap		= iBitmap;
			m_iBaseline		= 0;
		}

		public char Character
		{
			get
			{
				return m_cValue;
			}

			set
			{
				m_cValue = value;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return m_kBounds;
			}

			set
			{
				m_kBounds = value;
			}
		}

		public int BitmapIndex
		{
			get
			{
				return m_iBitmap;
			}

			set
			{
				m_iBitmap = value;
			}
		}

		public int Baseline
		{
			get
			{
				return m_iBaseline;
			}

			set
			{
				m_iBaseline = value;
			}
		}

		public override string ToString()
		{
			string val;
			// A zero character would print as nothing, so it is shown as "(null)"; 'A' gives "A
			// (Unicode 65)".
			if (m_cValue != 0)
			{
				val = new string(m_cValue, 1);
			}
			else
			{
				char[] nullChars = { '(', 'n', 'u', 'l', 'l', ')' };
				val = new string(nullChars);
			}

			val = val + " (Unicode " + (int)m_cValue + ")";
			return val;
		}

		public int CompareTo(object obj)
		{
			// Glyphs compare by character code alone, so two glyphs with different bounds compare
			// as 0; any other object returns 0 only if it equals this glyph, and +1 otherwise.
			if ( obj is Glyph )
			{
				Glyph kOther = (Glyph)obj;

				if ( Character < kOther.Character )
				{
			        return -1;
				}
				else if ( Character > kOther.Character )
				{
					return +1;
				}
				else
				{
					return 0;
				}
			}
			else if ( obj.Equals(this) )
			{            
				return 0;
			}
			else
			{
				return +1;
			}
		}

		public void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, "Value", (int)m_cValue);
			XmlHelper.SafeReplaceValue(kParent, "TextureIndex", m_iBitmap);
			XmlHelper.SafeReplaceValue(kParent, "Bounds", m_kBounds);
			XmlHelper.SafeReplaceValue(kParent, "Baseline", m_iBaseline);
		}

		public void Unserialize(XmlNode kParent)
		{
 			m_cValue = (char)XmlHelper.GetIntValue(kParent, "Value",0);
			m_iBitmap = XmlHelper.GetIntValue(kParent, "TextureIndex",0);
			m_kBounds = XmlHelper.GetRectValue(kParent, "Bounds",Rectangle.Empty);
			m_iBaseline = XmlHelper.GetIntValue(kParent, "Baseline",0);
		}
	}
}
