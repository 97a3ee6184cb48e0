using System.Drawing;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for NodeText.
	/// </summary>
	public class NodeTextHelper
	{
		private	Rectangle	m_Rect;

		/// <summary>
		/// Draws into the given box, black in 8 point Verdana until told otherwise.
		/// </summary>
		public NodeTextHelper( Point location, Size size )
		{
			m_Rect = new Rectangle( location, size );
			m_Color = Color.Black;
			m_Brush = new SolidBrush( m_Color );
			m_sFontName = "Verdana";
			m_iFontSize = 8;
			m_Font = new Font( m_sFontName, m_iFontSize );
		}

		/// <summary>Bounding rectangle for drawing the text</summary>
		public Rectangle Rectangle	{ get { return m_Rect; } }
		public int X				{ get { return m_Rect.X; } set { m_Rect.X = value; } }
		public int Y				{ get { return m_Rect.Y; } set { m_Rect.Y = value; } }
		public int Width			{ get { return m_Rect.Width; } set { m_Rect.Width = value; } }
		public int Height			{ get { return m_Rect.Height; } set { m_Rect.Height = value; } }

		private bool m_bWordWrap;
		/// <summary>do words wrapl, instead of truncating when exceeding line width.</summary>
		public bool WordWrap 
		{ 
			get { return m_bWordWrap; } 
			set { m_bWordWrap = value; } 
		}

		private int m_iHangingIndent;
		/// <summary>Additional horizontal offset for additional lines when wordwrapping, negative or positive</summary>
		public int HangingIndent	
		{ 
			get { return m_iHangingIndent; } 
			set { m_iHangingIndent = value; } 
		}

		private bool m_bCenterVertical;
		/// <summary>if True, aligns the text to the center of the node, vertically</summary>
		public bool CenterVertical	
		{ 
			get { return m_bCenterVertical; } 
			set { m_bCenterVertical = value; } 
		}

		private bool m_bCenterHorizontal;
		/// <summary>if True, aligns the text to the center of the node, horizontally</summary>
		public bool CenterHorizontal	
		{ 
			get { return m_bCenterHorizontal; } 
			set { m_bCenterHorizontal = value; } 
		}

		private int m_iLine;
		/// <summary>The number of lines drawn, disregarding wordwrapping</summary>
		public int Line				{ get { return m_iLine; } }

		#region -- colors and fonts --

		private Color m_Color;
		/// <summary>Some Drawing Color value</summary>
		public Color DrawColor
		{
			get { return m_Color; }
			set
			{
				m_Color = value;
				// Same rule for the brush: m_Brush must already exist.
				m_Brush.Dispose();
				m_Brush = new SolidBrush( m_Color );
			}
		}
		private Brush m_Brush;

		// cache the font until we need to reset it
		private string m_sFontName;
		private int m_iFontSize;
		private Font m_Font;

		/// <summary>Name of the font</summary>
		public string FontName
		{
			get { return m_sFontName; } 
			set 
			{
				m_sFontName = value;
				CreateFont();
			}
		}

		/// <summary>Size of the font</summary>
		public int FontSize 
		{
			get { return m_iFontSize; } 
			set 
			{
				m_iFontSize = value;
				CreateFont();
			}
		}

		private void CreateFont()
		{
			// The font is disposed before it is rebuilt; this needs m_Font to be non-null, and
			// setting FontName to null would fail in the Font constructor.
			m_Font.Dispose();
			m_Font = new Font( m_sFontName, m_iFontSize );
		}

		/// <summary>The height of the current font setting, in pixels</summary>
		public int FontHeight	{ get {	return m_Font.Height; } }
		
		#endregion

		#region -- drawing and rendering --
		/// <summary>
		/// Resets the current line number to 0
		/// </summary>
		public void Reset()
		{
			m_iLine = 0;
		}

		/// <summary>
		/// Draws text with the current settings.
		/// </summary>
		public void DrawText( Graphics g, string text )
		{
			RectangleF	_r = new RectangleF( m_Rect.X, m_Rect.Y, m_Rect.Width, m_Rect.Height );
			// Each call moves the text down one font height per line drawn so far, for example
			// line 2 at 10px gives a 20px offset, and shrinks the box to match.
			_r.Y = _r.Y + DetermineLineY( g );
			_r.Height = _r.Height - DetermineLineY( g );

			if( m_bCenterHorizontal )
			{
				// Centring narrows the box to the measured text width, so the truncation branch
				// below never fires.
				_r.X = _r.X + (_r.Width - g.MeasureString( text, m_Font ).Width) /2;
				_r.Width = g.MeasureString( text, m_Font ).Width;
			}

			if( m_bCenterVertical )
			{
				_r.Y += (_r.Height - m_Font.Height) /2;
			}

			if( m_bWordWrap )
			{
				g.DrawString( text, m_Font, m_Brush, _r );
				// Word-wrapped text returns before m_iLine++, so it does not move later lines
				// down.
				return;
			}
			else
			{
				if( g.MeasureString( text, m_Font ).Width > _r.Width )
				{
					// The text box is shortened by the width of "..." so the ellipsis can be drawn
					// just after its right edge.
					_r.Width = _r.Width - g.MeasureString( "...", m_Font ).Width;  // truncate text to fit in printable area
					_r.Height = m_Font.Height;
					g.DrawString( text, m_Font, m_Brush, _r );
					g.DrawString( "...", m_Font, m_Brush, _r.Right, _r.Top );
				}
				else
				{
					g.DrawString( text, m_Font, m_Brush, _r );
				}
			}

			m_iLine++;

		}

		private float DetermineLineY(Graphics g)
		{
			return m_Font.GetHeight(g) * m_iLine;
		}
		#endregion
	}
}
