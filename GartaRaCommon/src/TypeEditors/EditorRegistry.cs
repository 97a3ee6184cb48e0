/*
 * Maps value types to the ITypeEditor classes that edit them, as a lazily created singleton
 * reached through Instance. Construction registers the standard editors. RegisterEditorType adds
 * or replaces a mapping, and GetEditorType looks up a type, walking up its base types until a
 * mapping is found.
 */
using System;
using System.Collections;

using GartaRa.Common.Utils;
using System.Drawing;
using Belief.Math3D;
using GartaRa.Common.Controls;


namespace GartaRa.Common.TypeEditors
{
	public class EditorRegistry
	{
		private EditorRegistry()
		{
			RegisterStandardEditors();			
		}

		private void RegisterStandardEditors()
		{
			RegisterEditorType( typeof(string), typeof(StringEditor) );
			RegisterEditorType( typeof(int), typeof(IntegerEditor) );
			RegisterEditorType( typeof(float), typeof(FloatEditor) );
			RegisterEditorType( typeof(bool), typeof(BooleanEditor) );
			RegisterEditorType( typeof(Font), typeof(FontEditor) );

			RegisterEditorType( typeof(Color), typeof(ColorEditor) );
			RegisterEditorType( typeof(Vector2D), typeof(Vector2DEditor) );
			RegisterEditorType( typeof(Vector3D), typeof(Vector3DEditor) );
			RegisterEditorType( typeof(ColorSingle), typeof(ColorEditor) );
			RegisterEditorType( typeof(Color4), typeof(ColorEditor) );

			RegisterEditorType( typeof(FloatRange), typeof(FloatRangeEditor) );
			RegisterEditorType( typeof(IntRange), typeof(IntRangeEditor) );
		}


		public void RegisterEditorType( Type type, Type editorType )
		{
			if ( type == null )
			{
				throw new ArgumentNullException("type");
			}


			if ( editorType == null )
			{
				throw new ArgumentNullException("editorType");
			}

			// The check is by full interface name, so editorType must implement
			// GartaRa.Common.TypeEditors.ITypeEditor. Registering the same type again overwrites
			// the earlier editor.
			if ( editorType.GetInterface("GartaRa.Common.TypeEditors.ITypeEditor")== null )
			{
				throw new ArgumentException("Editor must be an ITypeEditor", "editorType");
			}

			m_EditorTypes[type] = editorType;
		}

		public Type GetEditorType( Type type )
		{
			Type searchType = type;

			// A null type throws from the Hashtable lookup. For an unregistered subclass of a
			// registered class, the loop below finds the parent's editor on its first step. If
			// nothing in the chain matches, searchType becomes null after object and null is
			// returned.
			Type editorType = (Type)m_EditorTypes[searchType];

			// search backwards up the inheritance heirarchy if no direct match
			while ( (editorType == null) && (searchType != null) )
			{
				// try the base type
				searchType = searchType.BaseType;

				if ( searchType != null )
				{
					// look for that type
					editorType = (Type)m_EditorTypes[searchType];
				}
			}

			return editorType;
		}
		Hashtable m_EditorTypes = new Hashtable();


		static EditorRegistry m_Editor = null;

		public static EditorRegistry Instance
		{
			get
			{
				// Created on first access, which is also when the standard editors get registered.
				if ( m_Editor == null )
				{
					m_Editor = new EditorRegistry();
				}
				return m_Editor;
			}
		}
	}
}
