using System;
using System.Reflection;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// Reflection helpers that the tests share, to reach the private controls, menu items and
/// palettes of SLED's forms as a user reaches them on screen.
/// </summary>
public static class TestHelpers
{
	/// <summary>
	/// A private instance field of the object, declared on its type or a base type; null when none is found.
	/// </summary>
	public static object Field( object o, string sName )
	{
		for ( Type t = o.GetType(); t != null; t = t.BaseType )
		{
			FieldInfo f = t.GetField( sName, BindingFlags.NonPublic | BindingFlags.Instance );
			if ( f != null )
				return f.GetValue( o );
		}
		return null;
	}

	/// <summary>
	/// Calls a non-public instance method of the object, declared on its type or a base type, as
	/// the control's own event handler or the form's own code calls it.
	/// </summary>
	public static object Call( object o, string sMethod, params object[] kArgs )
	{
		for ( Type t = o.GetType(); t != null; t = t.BaseType )
		{
			MethodInfo m = t.GetMethod( sMethod, BindingFlags.NonPublic | BindingFlags.Instance );
			if ( m != null )
				return m.Invoke( o, kArgs );
		}
		throw new MissingMethodException( o.GetType().Name, sMethod );
	}

	/// <summary>
	/// Clicks the menu item that the owner (a form or view) keeps in the named private field.
	/// </summary>
	public static void ClickMenu( object kOwner, string sMenuItem )
	{
		((MenuItem)Field( kOwner, sMenuItem )).PerformClick();
	}

	/// <summary>
	/// A palette's docking content as MainForm.OnLoad docked it under its title.
	/// </summary>
	public static Crownwood.Magic.Docking.Content Palette( string sTitle )
	{
		object kDocking = Field( MainForm.theForm.PaletteManager, "dockingManager" );
		return ((Crownwood.Magic.Docking.DockingManager)kDocking).Contents[sTitle];
	}
}
}
