/*
 * Color4 keeps RGBA channels as bytes and ColorSingle keeps them as floats on the same 0-255
 * scale. Each converts implicitly to and from System.Drawing.Color. Both scale and add per
 * channel, and read or write r, g, b, a in that order with BinaryReader and BinaryWriter. Color4
 * can also store its channels as XML child elements.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using GartaRa.Common.Utils;

namespace GartaRa.Common.Utils
{
	public struct Color4
	{
		public byte	r;
		public byte	g; 
		public byte	b; 
		public byte	a;

		public Color4(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>
		/// An opaque colour: alpha is 255.
		/// </summary>
		public Color4(byte r, byte g, byte b) : this(r, g, b, 255)
		{
		}

		public static Color4 operator*(Color4 kCol, float f)
		{
			// The byte cast drops fractions, so 100 times 0.5 gives 50; results above 255 are not
			// clamped.
			return new Color4((byte)(kCol.r*f),(byte)(kCol.g*f),(byte)(kCol.b*f),(byte)(kCol.a*f));
		}

		public static Color4 operator+(Color4 kCol1, Color4 kCol2)
		{
			// Sums above 255 wrap in the default unchecked context, so 200 plus 100 gives 44.
			return new Color4((byte)(kCol1.r+kCol2.r),(byte)(kCol1.g+kCol2.g),(byte)(kCol1.b+kCol2.b),(byte)(kCol1.a+kCol2.a));
		}

		public void ImportBinary(BinaryReader kReader)
		{
			r = kReader.ReadByte();
			g = kReader.ReadByte();
			b = kReader.ReadByte();
			a = kReader.ReadByte();
		}

		public void ExportBinary(BinaryWriter kWriter)
		{
			kWriter.Write(r);
			kWriter.Write(g);
			kWriter.Write(b);
			kWriter.Write(a);
		}

		public void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, "r", r);
			XmlHelper.SafeReplaceValue(kParent, "g", g);
			XmlHelper.SafeReplaceValue(kParent, "b", b);
			XmlHelper.SafeReplaceValue(kParent, "a", a);
		}

		public void Unserialize(XmlNode kParent)
		{
			// No default is passed, so a missing channel element throws ElementNotFoundException;
			// text that does not parse reads as 0.
			this.r = (byte)XmlHelper.GetIntValue(kParent, "r");
			this.g = (byte)XmlHelper.GetIntValue(kParent, "g");
			this.b = (byte)XmlHelper.GetIntValue(kParent, "b");
			this.a = (byte)XmlHelper.GetIntValue(kParent, "a");
		}
		public static implicit operator Color4(Color c)
		{
			return new Color4(c.R, c.G, c.B, c.A);
		}
	
		public static implicit operator Color(Color4 c)
		{
			// FromArgb takes alpha first, unlike the field order.
			return Color.FromArgb(c.a, c.r, c.g, c.b);
		}

		public override string ToString()
		{
			// Converting through FromArgb gives a Name in hex ARGB, so opaque red gives ffff0000.
			return ((Color)this).Name;
		}		
	}

	public struct ColorSingle
	{
		public float r;
		public float g; 
		public float b; 
		public float a;

		public ColorSingle (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator ColorSingle(Color c)
		{
			return new ColorSingle (c.R, c.G, c.B, c.A);
		}
	
		public static implicit operator Color(ColorSingle c)
		{
			// The int casts drop fractions, and FromArgb throws ArgumentException if any channel
			// falls outside 0-255.
			return Color.FromArgb((int)c.a, (int)c.r, (int)c.g, (int)c.b);
		}

		
		public static ColorSingle operator*(ColorSingle kCol, float f)
		{
			return new ColorSingle(kCol.r*f,kCol.g*f,kCol.b*f,kCol.a*f);
		}

		public static ColorSingle operator+(ColorSingle kCol1, ColorSingle kCol2)
		{
			return new ColorSingle(kCol1.r+kCol2.r,kCol1.g+kCol2.g,kCol1.b+kCol2.b,kCol1.a+kCol2.a);
		}

		public void ImportBinary(BinaryReader kReader)
		{
			r = kReader.ReadSingle();
			g = kReader.ReadSingle();
			b = kReader.ReadSingle();
			a = kReader.ReadSingle();
		}

		public void ExportBinary(BinaryWriter kWriter)
		{
			kWriter.Write(r);
			kWriter.Write(g);
			kWriter.Write(b);
			kWriter.Write(a);
		}
		
		public override string ToString()
		{
			return "( R=" + r + " G=" + g + " B=" + b + " A=" + a +" )";
		}
	}
}
