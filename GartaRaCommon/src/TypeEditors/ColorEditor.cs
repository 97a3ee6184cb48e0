/*
 * Edits a color property with a ColorEditorControl and accepts System.Drawing.Color, ColorSingle
 * or Color4 values. Setting EditProperty converts the stored value to a Color for the control.
 * Close converts the edited Color back to the property's own type, writes it and disposes the
 * control. EditRect places the control, Parent attaches it, and Edit shows and focuses it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using GartaRa.Common.Utils;
using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
	public class ColorEditor : ITypeEditor
	{
		public ColorEditor()
		{
			m_EditControl = new ColorEditorControl();
		}

		// ITypeEditor implementation
		// --------------------------
		public System.Windows.Forms.Control Control
		{
			get
			{
				return m_EditControl;
			}
		}

		public Rectangle EditRect
		{
			get
			{
				return m_EditRect;
			}
			set
			{
				m_EditRect = value;
				m_EditControl.Left = m_EditRect.Left;
				m_EditControl.Top = m_EditRect.Top;
				m_EditControl.Width = m_EditRect.Width;
				m_EditControl.Height = m_EditRect.Height;
			}
		}

        public System.Windows.Forms.Control Parent
		{
			get
			{
				#pragma warning disable 618
				return m_EditControl.Parent;
				#pragma warning restore 618
			}
			set
			{
				#pragma warning disable 618
				m_EditControl.Parent = value;
				#pragma warning restore 618
			}
		}

		public void Edit()
		{
			m_EditControl.Show();
			m_EditControl.Focus();
		}

        public Controls.Property EditProperty
		{
			get
			{
				return m_EditProperty;
			}
			set
			{
				m_EditProperty = value;


				// For System.Drawing.Color the value is unboxed, so a null Value throws here; a
				// property of any other type leaves the control's color unchanged.
				if ( value.Type == typeof(System.Drawing.Color) )
				{
					m_EditControl.EditColor = ((Color)value.Value);
				}
				// vertex color
				else if ( value.Type == typeof(ColorSingle) )
				{
					m_EditControl.EditColor = (Color)((ColorSingle)value.Value);
				}
				// pixel color
				else if ( value.Type == typeof(Color4) )
				{
					m_EditControl.EditColor = (Color)((Color4)value.Value);
				}
			}
		}
		public event System.ComponentModel.CancelEventHandler Completed;

		public void Close()
		{

			// Writes back however editing ended, converting to the property's own type; a property
			// of any other type is left unchanged, and the control is disposed either way.
			if ( m_EditProperty.Type == typeof(System.Drawing.Color) )
			{
				m_EditProperty.Value = m_EditControl.EditColor;
			}
			// vertex color
			else if ( m_EditProperty.Type == typeof(ColorSingle) )
			{
				m_EditProperty.Value = (ColorSingle)m_EditControl.EditColor;
			}
			// pixel color
			else if ( m_EditProperty.Type == typeof(Color4) )
			{
				m_EditProperty.Value = (Color4)m_EditControl.EditColor;
			}
			m_EditControl.Dispose();
		}

		Rectangle		m_EditRect;
		Controls.Property	m_EditProperty;

		ColorEditorControl m_EditControl = null;
	}
}
