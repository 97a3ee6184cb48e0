/*
 * Builds a bitmap font from a GDI+ Font. Each character is drawn in white onto one of four
 * transparent 256x256 sheets, and the font records the sheet and rectangle where that glyph sits.
 * Text is drawn by copying those rectangles through a color matrix that tints them. AddGlyph and
 * RepackGlyphs both place glyphs through FindOpenArea, with a 1-pixel margin around each glyph.
 * Serialize writes an XML description and PNG sheets next to Filename, and Unserialize reads the
 * XML and then the sheet images. The Font property must be set before glyphs are added, because
 * measuring and drawing read it.
 */
namespace GartaRa.Common {
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Drawing.Imaging;
	using System.Drawing.Drawing2D;
    using System.IO;
    using System.Xml;
    using GartaRa.Common.Utils;

	/// <summary>
	/// Glyph records in m_kGlyphs refer to sheets in m_kBitmaps by index, so any change to a
	/// sheet's contents or order must keep each glyph's BitmapIndex and Bounds in step.
	/// </summary>
	public class TGFont {
        // static vars
        public static Color BlackAlpha = Color.FromArgb(0, 0x00, 0x00, 0x00);
        private static string DefaultName = "DefaultName";

        // enums
        public enum BitmapCount {
            /// <summary>
            /// Sets the number of sheets, and with it the size of the file name array and the
            /// bounds of every loop over sheets.
            /// </summary>
            MAX_BITMAPS = 4
        };

		/// <summary>
		/// These events are raised by the matching property setters, or by Serialize, Unserialize,
		/// UpdatedGlyphs and UpdatedSelection. Handlers always receive a new, empty EventArgs.
		/// </summary>
		public event EventHandler FontChanged;
		public event EventHandler GlyphsChanged;
        public event EventHandler NameChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler FontHeightChanged;
        public event EventHandler LineSpacingChanged;
        public event EventHandler CharSpacingChanged;
        public event EventHandler BitmapsChanged;

        // member variables
        public bool m_bAntialias = true;
        /// <summary>
        /// AddGlyph applies the scale factors to the reserved size only while this is true.
        /// ScaleGlyph applies them whatever this flag says.
        /// </summary>
        public bool m_bScale = true;
        public float m_fScaleX = 1;
        public float m_fScaleY = 1;
        /// <summary>
        /// Holds the sheets, each a 256x256 bitmap at first. Serialize empties this list and fills
        /// it again with images reloaded from disk.
        /// </summary>
        private ArrayList m_kBitmaps = new ArrayList();
        /// <summary>
        /// AddGlyph refuses a character that already has a glyph, but UnserializeXML appends glyphs
        /// without checking for duplicates.
        /// </summary>
        private ArrayList m_kGlyphs = new ArrayList();
        /// <summary>
        /// This class only exposes the selection list and raises SelectionChanged through
        /// UpdatedSelection.
        /// </summary>
        private ArrayList m_kGlyphSelection = new ArrayList();
		private Font m_kFont = null;
        /// <summary>
        /// FontHeight, LineSpacing and CharSpacing drive the layout in DrawString, GetStringWidth
        /// and GetStringSize.
        /// </summary>
        private int m_iFontHeight = 0;
        private int m_iLineSpacing = 0;
        private int m_iCharSpacing = 0;
        /// <summary>
        /// Serialize saves the XML file to this path and writes the PNG sheets into its directory.
        /// </summary>
        private string m_sFilename = "";
        /// <summary>
        /// The field is assigned directly; the constructor then runs the Name setter so that
        /// m_sBitmapFiles is filled from the default name.
        /// </summary>
        private string m_sName = TGFont.DefaultName;
        /// <summary>
        /// Sheet file names, one per sheet. The Name setter rewrites all of them, and
        /// UnserializeXML then overwrites them with the Texture entries.
        /// </summary>
        private string[] m_sBitmapFiles = new string[(int)BitmapCount.MAX_BITMAPS];
        /// <summary>
        /// Set by UnserializeXML to the directory of the XML file it read. UnserializeImages
        /// resolves sheet names against this folder.
        /// </summary>
        private string m_sLoadFolder = "";

        /// <summary>
        /// Creates four sheets at 96 dpi and fills them with transparent black.
        /// </summary>
        public TGFont(Size kSize) {
            Bitmap kBitmap0 = new Bitmap(256, 256);
            Bitmap kBitmap1 = new Bitmap(256, 256);
            Bitmap kBitmap2 = new Bitmap(256, 256);
            Bitmap kBitmap3 = new Bitmap(256, 256);

            m_kBitmaps.Add(kBitmap0);
            m_kBitmaps.Add(kBitmap1);
            m_kBitmaps.Add(kBitmap2);
            m_kBitmaps.Add(kBitmap3);

            foreach (Bitmap kSheet in m_kBitmaps) {
                Graphics g;
                // 96 dpi matches the temporary bitmaps made in ScaleGlyph, RepackGlyphs and
                // Serialize.
                kSheet.SetResolution(96, 96);
                g = Graphics.FromImage(kSheet);
                g.FillRectangle(new SolidBrush(BlackAlpha), new Rectangle(0, 0, kSheet.Width, kSheet.Height));
            }

            Name = m_sName;
        }

        /// <summary>
        /// Returns false if the character already has a glyph or if no sheet has room for it.
        /// Otherwise it draws the glyph and records it.
        /// </summary>
        public bool AddGlyph(char cValue) {
            if (FindGlyph(cValue) != null)
                return false;

            // Sheet 0 is used here only for measuring, whatever sheet the glyph ends up on.
            Graphics g = Graphics.FromImage((Bitmap)m_kBitmaps[0]);

            SizeF kMeasured = g.MeasureString(new string(cValue, 1), Font);
            // The unscaled size is kept to size the 4x temporary bitmap in the antialias path.
            SizeF kMeasuredCopy = new SizeF(kMeasured);

            // Worked example: a 10x14 measurement with scale 1.5 becomes 15x21, and widening by 2
            // then makes 17x23.
            if (m_bScale) {
                kMeasured.Width *= m_fScaleX;
                kMeasured.Height *= m_fScaleY;
            }

            // widen
            kMeasured.Width += 2;
            // The extra 2 pixels reserve a 1-pixel border on each side. FindOpenArea also widens
            // existing glyphs by 1 pixel, so neighbouring glyphs keep a gap between them.
            kMeasured.Height += 2;

            Rectangle kBounds = new Rectangle();
            int iBitmap = 0;
            FindOpenArea(kMeasured, out kBounds, out iBitmap);
            // Rectangle.Empty means no sheet had room, and nothing has been drawn yet.
            if (kBounds.Equals(Rectangle.Empty))
                return false;
            
            // undo
            kBounds.X += 1;
            // Shrinks the rectangle back to the glyph's own size. For example, an open area of
            // (0,0,17,23) becomes a glyph at (1,1,15,21).
            kBounds.Y += 1;
            kBounds.Width -= 2;
            kBounds.Height -= 2;

            Glyph kGlyph = new Glyph(cValue, kBounds, iBitmap);

            Graphics kBitmapGraphics = Graphics.FromImage((Bitmap)m_kBitmaps[iBitmap]);
            if (m_bAntialias) {
                // draw through a new bigger bitmap.
                Bitmap kBitmapTempBlur = new Bitmap((int)kMeasuredCopy.Width * 4, (int)kMeasuredCopy.Height * 4);
                Graphics gTempBlur = Graphics.FromImage(kBitmapTempBlur);
                Font kTempFontBlur = new Font(Font.FontFamily, Font.Size * 4);

                // get the string size for this instance
                SizeF kTempSizeBlur = gTempBlur.MeasureString(new string(cValue, 1), kTempFontBlur);
                Rectangle kTempBoundsBlur = new Rectangle(new Point(0, 0), new Size((int)kTempSizeBlur.Width, (int)kTempSizeBlur.Height));

                gTempBlur.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                gTempBlur.DrawString(new string(cValue, 1), kTempFontBlur, new SolidBrush(Color.White), kTempBoundsBlur);

                kBitmapGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                kBitmapGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                kBitmapGraphics.CompositingQuality = CompositingQuality.HighQuality;
                kBitmapGraphics.DrawImage(kBitmapTempBlur, kBounds);
            }
            else {
                // Without antialiasing, the font is drawn at its own size inside the reserved box,
                // so the scale factors only enlarge the box and not the character.
                kBitmapGraphics.DrawString(new string(cValue, 1), Font, new SolidBrush(Color.White), kBounds);
            }

            // The glyph joins the list only after drawing, so FindGlyph does not find it while it
            // is being rendered.
            m_kGlyphs.Add(kGlyph);
            return true;
        }

        /// <summary>
        /// Creates a glyph for '\0' the size of a rendered 'D', drawn as an outlined box. It
        /// returns false if '\0' already exists, if there is no 'D', or if no sheet has room.
        /// </summary>
        public bool AddNullGlyph() {
            if (FindGlyph('\0') != null)
                return false;

            Glyph kD = FindGlyph('D');
            if (kD == null)
                return false;
            
            // The existing 'D' is renamed for a moment so that AddGlyph's duplicate check lets a
            // second 'D' be rendered.
            kD.Character = '\0';
            if (AddGlyph('D') == false) {
                // On failure the original 'D' gets its character back, and nothing else has
                // changed.
                kD.Character = 'D';
                return false;
            }

            // The old 'D' now carries '\0', so this search finds the newly rendered copy.
            Glyph kNull = FindGlyph('D');

            // restore the original glyph
            kD.Character = 'D';

            // make this special one the real empty one
            kNull.Character = '\0';

            Graphics kGraphics = Graphics.FromImage((Bitmap)m_kBitmaps[kNull.BitmapIndex]);
            // SourceCopy makes the transparent fill erase the copy of 'D' instead of blending over
            // it.
            kGraphics.CompositingMode = CompositingMode.SourceCopy;
            kGraphics.FillRectangle(new SolidBrush(BlackAlpha), kNull.Bounds);

            // draw a rectangle inside the null glyph to make it visible
            Rectangle kRect = kNull.Bounds;
            // make the rect inset by 2
            kRect.Inflate(-2, -2);
            // Inflate(-2,-2) moves each edge 2 pixels inward. Bounds of (5,5,10,14) become
            // (7,7,6,10).
            kGraphics.DrawRectangle(new Pen(new SolidBrush(Color.White), 1), kRect);

            return true;
        }

        /// <summary>
        /// Returns false when the character has no glyph. Otherwise it erases the glyph's pixels
        /// and drops it from the list.
        /// </summary>
        public bool DeleteGlyph(char cValue) {
            Glyph kGlyph = FindGlyph(cValue);
            if (kGlyph == null)
                return false;

            Graphics kGraphics = Graphics.FromImage((Bitmap)m_kBitmaps[kGlyph.BitmapIndex]);
            // SourceCopy makes the transparent fill replace the old pixels. The freed area can be
            // reused, because placement checks only glyph bounds.
            kGraphics.CompositingMode = CompositingMode.SourceCopy;
            kGraphics.FillRectangle(new SolidBrush(BlackAlpha), kGlyph.Bounds);
            m_kGlyphs.Remove(kGlyph);
            return true;
        }

		/// <summary>
		/// Linear search that returns the first glyph with this character, or null.
		/// </summary>
		public Glyph FindGlyph(char cValue) {
            foreach (Glyph kGlyph in Glyphs)
                if (kGlyph.Character == cValue)
                    return kGlyph;
			return null;
		}

        /// <summary>
        /// Hit test that returns the first glyph on the given sheet whose bounds contain the point.
        /// Rectangle.Contains excludes the right and bottom edges.
        /// </summary>
        public Glyph FindGlyph(int iBitmap, Point kOffset) {
            foreach (Glyph kGlyph in Glyphs)
                if (kGlyph.BitmapIndex == iBitmap)
                    if (kGlyph.Bounds.Contains(kOffset))
                        return kGlyph;
            return null;
        }

        /// <summary>
        /// Copies the glyph's pixels out and erases them, then stretches them back from the same
        /// top-left corner into bounds scaled by m_fScaleX and m_fScaleY. Each call scales again,
        /// so two calls at 1.5 scale the glyph 2.25 times.
        /// </summary>
        public void ScaleGlyph(char cValue) {
            Glyph kGlyph = FindGlyph(cValue);
            if (kGlyph == null)
                return;

            Bitmap kSource = new Bitmap(kGlyph.Bounds.Width, kGlyph.Bounds.Height);
            kSource.SetResolution(96, 96);

            Graphics gSource = Graphics.FromImage(kSource);
            // Nearest-neighbour sampling gives an exact pixel copy of the glyph.
            gSource.InterpolationMode = InterpolationMode.NearestNeighbor;

            Bitmap kBitmap = (Bitmap)m_kBitmaps[kGlyph.BitmapIndex];
            Graphics g = Graphics.FromImage(kBitmap);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            gSource.DrawImage(kBitmap, new Rectangle(0, 0, kSource.Width, kSource.Height), kGlyph.Bounds, GraphicsUnit.Pixel);

            g.CompositingMode = CompositingMode.SourceCopy;
            // Erasing first means a glyph that shrinks leaves none of its old pixels behind.
            g.FillRectangle(new SolidBrush(BlackAlpha), kGlyph.Bounds);

            // resize key
            Rectangle kResize = kGlyph.Bounds;
            // The +0.5 rounds to the nearest pixel. A width of 15 at scale 1.5 gives (int)23.0 =
            // 23.
            kResize.Width = (int)(kResize.Width * m_fScaleX + 0.5f);
            kResize.Height = (int)(kResize.Height * m_fScaleY + 0.5f);
            kGlyph.Bounds = kResize;

            g.DrawImage(kSource, kGlyph.Bounds, new Rectangle(0, 0, kSource.Width, kSource.Height), GraphicsUnit.Pixel);
        }

		/// <summary>
		/// Scans the sheets in order, each row by row in 4-pixel steps, and returns the first
		/// rectangle of the given size that stays inside the sheet and misses every glyph on that
		/// sheet widened by 1 pixel. The size is truncated to int. If nothing fits, it returns
		/// Rectangle.Empty with sheet 0.
		/// </summary>
		public void FindOpenArea(SizeF kSize, out Rectangle kResults, out int iBitmap) {
			kResults = Rectangle.Empty;
            iBitmap = 0;

            for (int iSheet = 0; iSheet < (int)BitmapCount.MAX_BITMAPS; iSheet++) {
                int x = 0;
                int y = 0;

                Bitmap kBitmap = (Bitmap)Bitmaps[iSheet];
                for (y = 0; y < 256; y += 4) {
                    for (x = 0; x < 256; x += 4) {
                        Rectangle kRect = new Rectangle(x, y, (int)kSize.Width, (int)kSize.Height);
                        bool bTaken = false;

                        // remove old limits
                        if (kRect.Right > kBitmap.Width) {  
                            // x only grows from here, so once the right edge overflows the rest of
                            // the row overflows too, and the scan moves to the next row.
                            break;
                        }

                        // remove old limits
                        if (kRect.Bottom > kBitmap.Height) {
                            // Setting y to 256 ends this sheet as well: after the step y is 260,
                            // the outer loop exits and the next sheet is tried.
                            y = 256;
                            break;
                        }

                        // search through all defined glyphs
                        foreach (Glyph kGlyph in m_kGlyphs) {
                            if (kGlyph.BitmapIndex != iSheet)
                                continue;

                            // inflate it to make coords 0 based start.
                            Rectangle kBounds = kGlyph.Bounds;

                            // this fixes some overlap problems
                            kBounds.X -= 1;
                            kBounds.Y -= 1;
                            kBounds.Width += 2;
                            kBounds.Height += 2;

                            if (kBounds.IntersectsWith(kRect)) {
                                bTaken = true;
                                break;
                            }

                        }

                        if (bTaken == false) {
                            if (kRect.Bottom > kBitmap.Height || kRect.Right > kBitmap.Width) {
                                throw new Exception("Problem while repacking glyphs");
                            }
                            // must be a free rectangle
                            kResults = kRect;
                            iBitmap = iSheet;
                            return;
                        }
                    }

                }

            }

		}

        /// <summary>
        /// Works in two passes. First it copies each glyph's pixels to its own bitmap and parks the
        /// glyph's bounds. Then it clears every sheet and places the glyphs again in list order
        /// through FindOpenArea. kBitmaps and kSizes are indexed in step with Glyphs. If a glyph
        /// does not fit, the method throws after placing the earlier glyphs.
        /// </summary>
        public void RepackGlyphs() {
            // packs all glyphs down onto the bitmaps in order
            ArrayList kBitmaps = new ArrayList();
            ArrayList kSizes = new ArrayList();

            // reorganize the bitmaps by putting each glyph into
            // a free bitmap in order
            foreach (Glyph kGlyph in Glyphs) {                                
                Bitmap kMaskSource = new Bitmap(kGlyph.Bounds.Width, kGlyph.Bounds.Height);
                kMaskSource.SetResolution(96, 96);
                Graphics gMaskSource = Graphics.FromImage(kMaskSource);
                gMaskSource.InterpolationMode = InterpolationMode.NearestNeighbor;

                Bitmap kBitmap = (Bitmap)m_kBitmaps[kGlyph.BitmapIndex];
                Graphics g = Graphics.FromImage((Bitmap)m_kBitmaps[kGlyph.BitmapIndex]);
                g.InterpolationMode = InterpolationMode.NearestNeighbor;

                gMaskSource.DrawImage(kBitmap, new Rectangle(0, 0, kMaskSource.Width, kMaskSource.Height), kGlyph.Bounds, GraphicsUnit.Pixel);

                kBitmaps.Add(kMaskSource);
                kSizes.Add(new SizeF((float)kGlyph.Bounds.Width, (float)kGlyph.Bounds.Height));

                Rectangle kBounds = kGlyph.Bounds;
                // Parked bounds of (-1,-1,0,0) widen in FindOpenArea to (-2,-2,2,2), which ends at
                // 0 and so never intersects a candidate. Glyphs not yet placed therefore do not
                // block space.
                kBounds.Width = 0;
                kBounds.Height = 0;
                kBounds.X = -1;
                kBounds.Y = -1;
                kGlyph.Bounds = kBounds;
            }

            // clear all source bitmaps
            foreach (Bitmap kBitmap in m_kBitmaps) {
                Graphics g1 = Graphics.FromImage(kBitmap);
                // Clear sets every pixel whatever the compositing mode, so the sheets end up fully
                // transparent.
                g1.Clear(BlackAlpha);
            }

            {
                int i = 0;
                foreach (Glyph kGlyph in Glyphs) {                                
                    Rectangle kBounds = new Rectangle(0, 0, 0, 0);
                    
                    Bitmap kMaskSource = (Bitmap)kBitmaps[i];
                    SizeF kSize = (SizeF)kSizes[i];
                    int iBitmap = 0;

                    // The same 1-pixel margin as AddGlyph, removed again below once the area is
                    // found.
                    kSize.Width += 2;
                    kSize.Height += 2;
                    FindOpenArea(kSize, out kBounds, out iBitmap);
                    if (kBounds.Equals(Rectangle.Empty)) {
                        throw new Exception("Couldn't find open area!");
                    }

                    kGlyph.BitmapIndex = iBitmap;

                    kBounds.X += 1;
                    kBounds.Y += 1;
                    kBounds.Width -= 2;
                    kBounds.Height -= 2;
                    kGlyph.Bounds = kBounds;

                    Bitmap kBitmap = (Bitmap)m_kBitmaps[kGlyph.BitmapIndex];
                    Graphics g = Graphics.FromImage(kBitmap);

                    // Draws the saved copy unscaled at the new location. Both bitmaps are 96 dpi,
                    // so the pixel size stays the same.
                    g.DrawImageUnscaled(kMaskSource, kGlyph.Bounds.Location);
                    i++;
                }
            }
        }

		/// <summary>
		/// Shrinks the glyph's bounds to its visible pixels. Pixels now outside the bounds stay on
		/// the sheet.
		/// </summary>
		public void OptimizeGlyph(char cValue) {
			Glyph kGlyph = FindGlyph(cValue);
			if (kGlyph == null)
				return;

            kGlyph.Bounds = GetOptimizedBounds(cValue);
        }

        /// <summary>
        /// Takes the trimmed left, top and width, but sets the bottom to the old bottom minus
        /// iBottomDifference, with a height of at least 1. Old Y=10 and Height=20 (bottom 30), a
        /// trimmed top of 14 and a difference of 2 give a height of 30-14-2=14.
        /// </summary>
        public void OptimizeGlyphBoundedBottom(char cValue, int iBottomDifference) {
            Glyph kGlyph = FindGlyph(cValue);
            if (kGlyph == null)
                return;

            Rectangle kPreOpt = kGlyph.Bounds;
            Rectangle kPostOpt = GetOptimizedBounds(cValue);

            kPostOpt.Height = kPreOpt.Bottom - kPostOpt.Top - iBottomDifference;
            if (kPostOpt.Height <= 0)
                kPostOpt.Height = 1;

            kGlyph.Bounds = kPostOpt;
        }

        /// <summary>
        /// Reads every pixel in the glyph's bounds with GetPixel and keeps the extent of pixels
        /// whose alpha is above 0. Returns an all-zero rectangle when the character has no glyph.
        /// </summary>
        public Rectangle GetOptimizedBounds(char cValue) {
            Glyph kGlyph = FindGlyph(cValue);
            if (kGlyph == null)
                return new Rectangle(0, 0, 0, 0);

            // The bounds start inverted, so the first visible pixel sets all four edges.
            int iLeft = kGlyph.Bounds.Right;
            int iTop = kGlyph.Bounds.Bottom;
            int iRight = kGlyph.Bounds.X;
            int iBottom = kGlyph.Bounds.Y;
            bool bFound = false;

            Bitmap kBitmap = (Bitmap)m_kBitmaps[kGlyph.BitmapIndex];
            for (int i = kGlyph.Bounds.X; i < kGlyph.Bounds.Right; i++) {
                for (int j = kGlyph.Bounds.Y; j < kGlyph.Bounds.Bottom; j++) {
                    if (kBitmap.GetPixel(i, j).A > 0) {
                        if (i < iLeft) {
                            iLeft = i;
                            bFound = true;
                        }

                        if (i > iRight) {
                            iRight = i;
                            bFound = true;
                        }

                        if (j < iTop) {
                            iTop = j;
                            bFound = true;
                        }

                        if (j > iBottom) {
                            iBottom = j;
                            bFound = true;
                        }
                    }
                }
            }

            // this means there were no pixels!
            if (!bFound) {
                // A glyph with no visible pixels gets a 4x4 box at its top-left corner.
                iLeft = kGlyph.Bounds.Left;
                iRight = kGlyph.Bounds.Left + 3;
                iTop = kGlyph.Bounds.Top;
                iBottom = kGlyph.Bounds.Top + 3;
            }
            else {
                // make sure these edges have at least SOME width
                iRight = Math.Max(iRight, iLeft + 3);
                iBottom = Math.Max(iBottom, iTop + 3);
            }

            // take and widen the 3 lines
            Rectangle kBounds = kGlyph.Bounds;
            kBounds.X = iLeft;
            // Edges are inclusive, hence the +1.
            kBounds.Width = iRight - iLeft + 1;
            kBounds.Y = iTop;
            kBounds.Height = iBottom - iTop + 1;

            if (kBounds.Width <= 0)
                kBounds.Width = 1;
            if (kBounds.Height <= 0)
                kBounds.Height = 1;

            return kBounds;
        }

        /// <summary>
        /// Adds the glyph width plus CharSpacing for every character that has a glyph, trailing
        /// spacing included. Characters without a glyph are skipped. "AB" with widths 8 and 9 and
        /// spacing 1 gives 19.
        /// </summary>
        public int GetStringWidth(string sString) {
            int iWidth = 0;

            foreach (char cValue in sString) {
                Glyph kGlyph = FindGlyph(cValue);
                if (kGlyph != null)
                    iWidth += kGlyph.Bounds.Width + CharSpacing;
            }

            return iWidth;
        }

        public Size GetStringSize(string sString) {
            // The height is always one line, FontHeight + LineSpacing, even if the string holds
            // newlines.
            return new Size(GetStringWidth(sString), FontHeight + LineSpacing);
        }

        /// <summary>
        /// Draws the text glyph by glyph from the top-left of kBounds. Characters with no glyph are
        /// skipped, so a newline only breaks a line if the font has a glyph for it.
        /// </summary>
        public void DrawString(Graphics g, Rectangle kBounds, string sText, Color c, int iDropShadow) {
            int x = kBounds.Left;
            int y = kBounds.Top;

            GetStringSize(sText);

            // apply the color to the alpha channels of each glyph
            ColorMatrix cm = new ColorMatrix();
            cm.Matrix00 = c.R/255.0f;
            cm.Matrix11 = c.G/255.0f;
            cm.Matrix22 = c.B/255.0f;
            cm.Matrix33 = 1.0f;
            cm.Matrix44 = 1.0f;
            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(cm);

            // this one draws the drop shodaow in black
            ColorMatrix cmShadow = new ColorMatrix();
            cmShadow.Matrix00 = 0;
            cmShadow.Matrix11 = 0;
            cmShadow.Matrix22 = 0;
            cmShadow.Matrix33 = 1.0f;
            cmShadow.Matrix44 = 1.0f;
            ImageAttributes iaShadow = new ImageAttributes();
            iaShadow.SetColorMatrix(cmShadow);

            int iX = x;
            int iY = y;
            foreach (char cValue in sText) {
                Glyph kGlyph = FindGlyph(cValue);
                if (kGlyph != null) {
                    if (cValue == '\r' || cValue == '\n') {
                        iX = x;
                        // '\r' and '\n' each move down one line, so "\r\n" advances two lines when
                        // both have glyphs.
                        iY += FontHeight + LineSpacing;
                    }
                    else {
                        if (iDropShadow > 0) {
                            // The shadow is the same placement moved iDropShadow pixels right and
                            // down, and it is drawn first so the glyph covers it.
                            Rectangle kShadow = new Rectangle(iX + iDropShadow, 
                                iY + FontHeight - kGlyph.Bounds.Height + kGlyph.Baseline + iDropShadow, 
                                kGlyph.Bounds.Width, kGlyph.Bounds.Height);
                            g.DrawImage((Bitmap)Bitmaps[kGlyph.BitmapIndex], kShadow, kGlyph.Bounds.Left, kGlyph.Bounds.Top, kGlyph.Bounds.Width, kGlyph.Bounds.Height, GraphicsUnit.Pixel, iaShadow);
                        }

                        // Aligns the glyph's bottom with the line's FontHeight, shifted by
                        // Baseline. With FontHeight 20, glyph height 14 and Baseline 2, the top
                        // sits at iY+8.
                        Rectangle kArea = new Rectangle(iX, iY + FontHeight - kGlyph.Bounds.Height + kGlyph.Baseline, kGlyph.Bounds.Width, kGlyph.Bounds.Height);
                        g.DrawImage((Bitmap)Bitmaps[kGlyph.BitmapIndex], kArea, kGlyph.Bounds.Left, kGlyph.Bounds.Top, kGlyph.Bounds.Width, kGlyph.Bounds.Height, GraphicsUnit.Pixel, ia);
						iX += kGlyph.Bounds.Width + CharSpacing;

                        // The wrap check comes after advancing, so a glyph can extend past
                        // kBounds.Right. Wrapping is per character, and nothing is clipped
                        // vertically.
                        if (iX > kBounds.Right) {
                            iX = x;
                            iY += FontHeight + LineSpacing;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the Font element of the XML at Filename, or starts a new one, and rewrites its
        /// texture list and glyph list before saving. It then writes each sheet as a PNG in the
        /// same folder and reloads it from that file. BitmapsChanged fires once while Bitmaps is
        /// empty and again after the reload.
        /// </summary>
        public void Serialize() {
            XmlDocument kXMLConfig;
            kXMLConfig = new XmlDocument();
            kXMLConfig.XmlResolver = null;

            if (File.Exists(Filename)) {
                try {
                    kXMLConfig.Load(Filename);
                } catch (XmlException) {

                }
            }

            XmlNode kSettings = kXMLConfig.SelectSingleNode("Font");
            if (kSettings == null) {
                kSettings = kXMLConfig.CreateElement("Font");
                kXMLConfig.AppendChild(kSettings);
            }

            XmlHelper.SafeReplaceValue(kSettings, "Name", Name);
            XmlHelper.SafeReplaceValue(kSettings, "Height", m_iFontHeight);
            XmlHelper.SafeReplaceValue(kSettings, "LineSpacing", m_iLineSpacing);
            XmlHelper.SafeReplaceValue(kSettings, "CharSpacing", m_iCharSpacing);
            XmlHelper.SafeReplaceValue(kSettings, "NumGlyphs", Glyphs.Count);

            XmlNode kTextures = XmlHelper.SafeCreateElement(kSettings, "Textures");
            // Textures and Glyphs are emptied and rebuilt, so entries from the old file do not
            // pile up.
            kTextures.RemoveAll();
            for (int i = 0; i < (int)BitmapCount.MAX_BITMAPS; i++) {
                XmlNode kTexture = kXMLConfig.CreateElement("Texture");
                XmlHelper.SafeReplaceValue(kTexture, "Name", BitmapFilenames[i]);

                string sRootPath = string.Copy(BitmapFilenames[i]);
                // Strips a four-character ".png" or ".pna" ending, so "big_0.png" gives the
                // RootName "big_0".
                if (sRootPath.EndsWith(".png") || sRootPath.EndsWith(".pna"))
                    sRootPath = sRootPath.Remove(sRootPath.Length - 4, 4);

                XmlHelper.SafeReplaceValue(kTexture, "RootName", sRootPath);

                kTextures.AppendChild(kTexture);
            }

            XmlNode kGlyphs = XmlHelper.SafeCreateElement(kSettings, "Glyphs");
            kGlyphs.RemoveAll();
            foreach (Glyph kGlyph in m_kGlyphs) {
                XmlNode node = XmlHelper.AppendElement(kGlyphs, "Glyph");
                kGlyph.Serialize(node);
            }

            kXMLConfig.Save(Filename);

            // Force tell the image manager to not use it's
            // cached image from the FromFile call
            ArrayList tmp = new ArrayList();
            foreach (Bitmap img in m_kBitmaps)
                tmp.Add(img);

            // The old images stay alive in tmp while listeners are told the list is empty.
            m_kBitmaps.Clear();
            
            if (BitmapsChanged != null)
                BitmapsChanged(this, new EventArgs());

            // Refresh the images
            {
                char[] slash = {'\\'};
                // Joins every backslash-separated part except the last to get the directory:
                // "C:\fonts\big.xml" gives "C:\fonts". Only backslashes count as separators.
                string[] parts = Filename.Split(slash, 900);
                string root = parts[0];
                
                for (int i = 1; i < parts.GetLength(0) - 1; i++) {
                    root += '\\';
                    root += parts[i];
                }

                for (int i = 0; i < (int)BitmapCount.MAX_BITMAPS; i++) {
                    // Copy the image to a new bitmap so we can safely load the file
                    Bitmap src = (Bitmap)tmp[0];
                    Bitmap img = new Bitmap(src.Width, src.Height);
                    img.SetResolution(96, 96);
                    Graphics g = Graphics.FromImage(img);

                    g.DrawImageUnscaled(src, 0, 0);
                    tmp.RemoveAt(0);
                    // An image from Image.FromFile keeps its file open until disposed. Disposing
                    // the source here lets the save below overwrite that same file.
                    src.Dispose();
                    src = null;

                    GC.Collect();

                    img.Save(root + '\\' + m_sBitmapFiles[i]);
                    img.Dispose();
                    
                    // Inserting at i into the emptied list keeps the sheet order. The reloaded
                    // images keep their files open until the next Serialize disposes them.
                    m_kBitmaps.Insert(i, System.Drawing.Image.FromFile(root + '\\' + m_sBitmapFiles[i]));
                }

                if (BitmapsChanged != null)
                    BitmapsChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Glyphs read from the file are appended to any glyphs already present. GlyphsChanged
        /// fires once both the XML and the images are loaded.
        /// </summary>
        public void Unserialize(string sFilename) {

            UnserializeXML(sFilename);
            UnserializeImages();

            if (GlyphsChanged != null)
                GlyphsChanged(this, new EventArgs());
        }

        public void UnserializeXML(string sFilename) {
            XmlDocument kXMLConfig;
            kXMLConfig = new XmlDocument();
            kXMLConfig.XmlResolver = null;
            if (File.Exists(sFilename)) {
                // The load folder changes only when the file exists. Otherwise UnserializeImages
                // uses the previous folder.
                m_sLoadFolder = Path.GetDirectoryName(Path.GetFullPath(sFilename));
                try {
                    kXMLConfig.Load(sFilename);

                    XmlNode kSettings = kXMLConfig.SelectSingleNode("Font");
                    // Name must be set before the texture entries are read, because its setter
                    // rewrites every sheet file name.
                    Name = XmlHelper.GetTextValue(kSettings, "Name", TGFont.DefaultName);
                    FontHeight = XmlHelper.GetIntValue(kSettings, "Height", 0);
                    LineSpacing = XmlHelper.GetIntValue(kSettings, "LineSpacing", 0);
                    CharSpacing = XmlHelper.GetIntValue(kSettings, "CharSpacing", 0);

                    XmlNode kTextures = kSettings.SelectSingleNode("Textures");
                    XmlNodeList kBitmaps = kTextures.SelectNodes("Texture");
                    int i = 0;
                    // Entries fill m_sBitmapFiles in document order. With fewer than four, the
                    // rest keep the names the Name setter produced.
                    foreach (XmlNode kTexture in kBitmaps) {
                        string sName = XmlHelper.GetTextValue(kTexture, "Name", "");
                        m_sBitmapFiles[i] = sName;
                        i++;
                    }

                    XmlNode kGlyphs = kSettings.SelectSingleNode("Glyphs");
                    XmlNodeList kGlyphList = kGlyphs.SelectNodes("Glyph");
                    foreach (XmlNode node in kGlyphList) {
                        // The placeholder values are replaced by Glyph.Unserialize.
                        Glyph kGlyph = new Glyph(' ', Rectangle.Empty, 0);
                        kGlyph.Unserialize(node);
                        m_kGlyphs.Add(kGlyph);
                    }
                } catch (XmlException) {

                }
            }
        }

        public void UnserializeImages() {
            for (int i = 0; i < (int)BitmapCount.MAX_BITMAPS; i++) {
                // Paths are resolved against the folder of the last loaded XML file.
                m_kBitmaps[i] = System.Drawing.Image.FromFile(Path.Combine(m_sLoadFolder, m_sBitmapFiles[i]));
            }
        }

		public Font Font {
			get {
				return m_kFont;
			}
			// Setting the font does not re-render glyphs that already exist.
			set {
				m_kFont = value;
                if (FontChanged != null)
				    FontChanged(this, new EventArgs());
			}
		}

        public int FontHeight {
            get {
                return m_iFontHeight;
            }
            set {
                m_iFontHeight = value;
                if (FontHeightChanged != null)
                    FontHeightChanged(this, new EventArgs());
            }
        }

        public int LineSpacing {
            get {
                return m_iLineSpacing;
            }
            set {
                m_iLineSpacing = value;
                if (LineSpacingChanged != null)
                    LineSpacingChanged(this, new EventArgs());
            }
        }

        public int CharSpacing {
            get {
                return m_iCharSpacing;
            }
            set {
                m_iCharSpacing = value;
                if (CharSpacingChanged != null)
                    CharSpacingChanged(this, new EventArgs());
            }
        }

        public ArrayList Bitmaps {
            get {
                return m_kBitmaps;
            }
        }

        public ArrayList Glyphs {
            get {
                return m_kGlyphs;
            }
        }

        public string Filename {
            get {
                return m_sFilename;
            }
            set {
                m_sFilename = value;
            }
        }

        public string Name {
            get {
                return m_sName;
            }
            set {
                // Rebuilds all four sheet names as Name_i.png: "big" gives "big_0.png" through
                // "big_3.png", replacing any names loaded from XML.
                m_sName = value;

                for (int i = 0; i < (int)BitmapCount.MAX_BITMAPS; i++) {
                    m_sBitmapFiles[i] = m_sName + "_" + i + ".png";
                }

                if (NameChanged != null)
                    NameChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the live array, so a change made through it affects what Serialize and
        /// UnserializeImages use.
        /// </summary>
        public string[] BitmapFilenames {
            get {
                return m_sBitmapFiles;
            }
        }

        public ArrayList GlyphSelection {
            get {
                return m_kGlyphSelection;
            }
        }

        /// <summary>
        /// For callers that change Glyphs directly and need to tell listeners.
        /// </summary>
        public void UpdatedGlyphs() {
            if (GlyphsChanged != null)
                GlyphsChanged(this, new EventArgs());
        }

        public void UpdatedSelection() {
            if (SelectionChanged != null)
                SelectionChanged(this, new EventArgs());
        }
	}

}
