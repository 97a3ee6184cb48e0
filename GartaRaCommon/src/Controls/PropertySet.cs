using System;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using System.Xml;
using GartaRa.Common.Utils;

namespace GartaRa.Common.Controls
{
	/// <summary>
	/// An ordered list of Property objects, plus the object they read from and write to. Display
	/// and serialization follow the order in which properties were added.
	/// </summary>
	public class PropertySet : System.Collections.CollectionBase
	{
		private object m_kEditObject;		
		
		/// <summary>
		/// A shallow copy: the new set holds the same Property instances. Assigning EditObject then
		/// repoints their DataSource, which the original set shares.
		/// </summary>
		public PropertySet Clone() 
        {
			PropertySet ps = new PropertySet();
			foreach (Property p in this)
				ps.Add(p);

			ps.EditObject = this.EditObject;
			return ps;
		}

		#region Accessors

		/// <summary>
		/// Gets or sets the item at the specified index. This property is the indexer for the PropertySet class.
		/// </summary>
		public Property this[int index]
		{
			get
			{
				return (Property)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds, or appends, the specified object to the <see cref="PropertySet"/>.
		/// </summary>
		/// <param name="value">
		/// To be added.
		/// </param>
		public void Add(Property value)
		{
			List.Add(value);
		}

		/// <summary>
		/// Removes the specified object from the <see cref="PropertySet"/>.
		/// </summary>
		/// <param name="value">
		/// To be removed.
		/// </param>
		public void Remove(Property value)
		{
			List.Remove(value);
		}

        /// <summary>
        /// Retrieves the current value for the specified property.
        /// </summary>
        /// <param name="sName">
        /// The name of the property.
        /// </param>
		public object GetProperty(string sName)
		{
			Property p = null;
			object kVal = null;

			if ((p = FindProperty(sName)) != null)
				kVal = p.Value;

			return kVal;
		}

        /// <summary>
        /// Sets the value of the specified property.
        /// </summary>
        /// <param name="sName">
        /// The name of the property.
        /// </param>
        /// <param name="kValue">
        /// The new value of the property.
        /// </param>
		public void SetProperty(string sName, object kValue)
		{
			Property p = null;
			if ((p = FindProperty(sName)) != null)
				p.Value = kValue;
		}

        /// <summary>
        /// Sets the value of the specified remote property.
        /// </summary>
        /// <param name="sName">
        /// The name of the remote property.
        /// </param>
        /// <param name="kValue">
        /// The new value of the property.
        /// </param>
		public void SetPropertyByRemoteName(string sName, object kValue)
		{
			RemoteProperty p = null;
			if ((p = FindPropertyByRemoteName(sName)) != null)
				p.Value = kValue;
		}

        /// <summary>
        /// Finds the specified property by its name.
        /// </summary>
        /// <param name="sName">
        /// The name of the property.
        /// </param>
        /// <returns>
        /// The property with the specified name, otherwise null if none is found.
        /// </returns>
		public Property FindProperty(string sName)
		{
			Property pItem = null;
			foreach (Property p in this)
			{
				// The match is exact and case-sensitive, and the first match wins when names
				// repeat.
				if (p.Name == sName)
				{
					pItem = p;
					break;
				}
			}
			return pItem;
		}

        /// <summary>
        /// Finds the specified remote property.
        /// </summary>
        /// <param name="sName">
        /// The remote name of the property.
        /// </param>
        /// <returns>
        /// The remote property with the specified name, otherwise null if none is found.
        /// </returns>
		public RemoteProperty FindPropertyByRemoteName(string sName)
		{
			RemoteProperty rpItem = null;
			foreach (Property p in this)
			{
				if (p is RemoteProperty)
				{
					RemoteProperty rp = (RemoteProperty)p;
					if (rp.RemoteName == sName)
					{
						rpItem = rp;
						break;
					}
				}
			}
			return rpItem;
		}

        /// <summary>
        /// Gets or sets the object that this property set belongs to.
        /// </summary>
        /// <remarks>
        /// Setting it also sets the data source of every property in the set.
        /// </remarks>
		public object EditObject
		{
			get
			{
				return m_kEditObject;
			}
			set
			{
				m_kEditObject = value;
				// Only properties already in the set are rebound; properties added later keep
				// whatever DataSource they had.
				foreach (Property p in this)
				{
					p.DataSource = value;
				}
			}
		}

        /// <summary>
        /// Adds the remote properties for the associated remote object.
        /// </summary>
        /// <param name="sRemoteName">
        /// The name of the remote object.
        /// </param>
		public void AddRemoteProperties(string sRemoteName)
		{
			if (!(EditObject is IPropertyHolder))
				throw new InvalidOperationException("Can only add remote properties to IPropertyHolders");

			IPropertyHolder propertyHolder = (IPropertyHolder)EditObject;

			RemotePropertyList list = RemotePropertyList.GetRemotePropertyList(sRemoteName);
			if (list == null)
				return;

			foreach (DictionaryEntry e in list.PropertyNameToTypeMap)
			{
				string sRemotePropertyName = (string)e.Key;
				string sRemoteDisplayName = sRemotePropertyName;
				Type propertyType = (Type)e.Value;

				// Remote names already present are skipped, so calling this twice adds nothing
				// new. Display name and remote name are the same here.
				if (FindPropertyByRemoteName(sRemoteDisplayName) == null)
				{
					Property property = CreateAddedProperty(propertyHolder, sRemoteDisplayName, propertyType);
					RemoteProperty remoteProperty = new RemoteProperty(property, sRemotePropertyName);
					Add(remoteProperty);
				}
			}
		}

        /// <summary>
        /// Serializes this property set into the specified xml node.
        /// </summary>
        /// <param name="kParent">
        /// The parent xml node that the child node will belong to.
        /// </param>
		public void Serialize(System.Xml.XmlNode kParent)
		{
			foreach (Property p in this.List)
			{
				if (!p.ReadOnly)
				{
					if (p.Value != null)
					{
						string sPropertyName = p.Name;

						// The XML element name is the underlying member name rather than the
						// display name. A remote property falls back to the display name when it
						// wraps no ObjectProperty.
						if (p is ObjectProperty)
							sPropertyName = ((ObjectProperty)p).PropertyName;
						else if (p is RemoteProperty)
						{
							string sNewName = ((RemoteProperty)p).PropertyName;
							if (sNewName.Length > 0)
								sPropertyName = sNewName;
						}

						XmlElement propertyElement = XmlHelper.AppendElement(kParent, sPropertyName);
						// The type attribute is written only when the runtime type differs from
						// the declared one, such as a subclass, so Unserialize can rebuild it.
						if (p.Value != null && p.Type != p.Value.GetType())
							propertyElement.SetAttribute("type", p.Value.GetType().AssemblyQualifiedName);

						GenericSerializer.SerializeObject(propertyElement, p.Value);
					}
				}
			}
		}

        /// <summary>
        /// Restores this property set from a previously serialized set.
        /// </summary>
        /// <param name="kParent">
        /// The parent xml node of the serialized set.
        /// </param>
		public void Unserialize(System.Xml.XmlNode kParent)
		{
			// Properties with no matching element keep their current value; read-only ones are
			// never touched.
			foreach (Property p in this.List)
			{
				if (!p.ReadOnly)
				{
					string sPropertyName = p.Name;

					if (p is ObjectProperty)
						sPropertyName = ((ObjectProperty)p).PropertyName;
					else if (p is RemoteProperty)
					{
						string sNewName = ((RemoteProperty)p).PropertyName;
						if (sNewName.Length > 0)
							sPropertyName = sNewName;
					}
		
					XmlElement propertyElement = (XmlElement)kParent.SelectSingleNode(sPropertyName);
					if (propertyElement != null)
					{
						Type kType = null;
						if (propertyElement.HasAttribute("type"))
							kType = Type.GetType(propertyElement.GetAttribute("type"));

						// A stored type that cannot be resolved, or is not assignable to the
						// declared type, is ignored and the declared type is used.
						if (kType != null && p.Type != null && !p.Type.IsAssignableFrom(kType))
							kType = null;

						if (kType == null)
							kType = p.Type;

						if (kType != null && propertyElement != null)
						{
							object kValue = null;
							// The existing value is deserialized into where possible, and a
							// default instance is made only when the value is null.
							if (p.Value != null)
								kValue = p.Value;
							else
								kValue = GenericSerializer.CreateDefaultObject(kType);

							GenericSerializer.UnserializeObject(propertyElement, kType, ref kValue);
							p.Value = kValue;
						}
					}
				}
			}
		}
		#endregion

		#region Static object methods

        /// <summary>
        /// Creates a new property set using the specified object.
        /// </summary>
        /// <param name="kObj">
        /// The object.
        /// </param>
        /// <returns>
        /// A property set populated with all of the specified object's exposed properties.
        /// </returns>
		public static PropertySet CreatePropertySet(object kObj)
		{
			// Throws if kObj is null, since the type is taken from the instance.
			PropertySet ps = CreatePropertySet(kObj.GetType());
			ps.EditObject = kObj;
			return ps;
		}

        /// <summary>
        /// Creates a property set for the specified type, without an edit object.
        /// </summary>
        /// <param name="kType">
        /// The type to create a property sheet for.
        /// </param>
        /// <returns>
        /// A property set holding the type's editable properties.
        /// </returns>
		public static PropertySet CreatePropertySet(Type kType)
		{
			PropertySet ps = new PropertySet();

			foreach (PropertyInfo pi in kType.GetProperties())
			{
				object[] attributes = pi.GetCustomAttributes(typeof(EditPropertyAttribute), true);
				// Only public properties carrying EditPropertyAttribute are listed; the first such
				// attribute decides their settings.
				if (attributes.GetLength(0) > 0)
				{
					EditPropertyAttribute epa = (EditPropertyAttribute)attributes[0];
                    Property p = CreateObjectProperty(pi, epa);
					// A non-empty RemoteName wraps the property, so changes made through it also
					// update the remote viewer.
					if (epa.RemoteName != string.Empty)
					{
						p = new RemoteProperty(p, epa.RemoteName);
						((RemoteProperty)p).RemoteNull = epa.RemoteNull;
					}
					ps.Add(p);
				}
			}

			return ps;
		}

		private static ObjectProperty CreateObjectProperty(PropertyInfo pi, EditPropertyAttribute epa)
		{
			ObjectProperty pa = null;
			// An empty DisplayName falls back to the member's name.
			if (epa.DisplayName == "")
				pa = new ObjectProperty(pi.Name);
			else
				pa = new ObjectProperty(epa.DisplayName, pi.Name);
			
			pa.Editor = epa.Editor;
            pa.Hidden = epa.Hidden;
			pa.EditorArgs = epa.EditorArgs;
			pa.ReadOnly = epa.ReadOnly;

			object[] defValAttribs = pi.GetCustomAttributes(typeof(DefaultValueAttribute), true);
			if(defValAttribs.Length > 0)
			{
				DefaultValueAttribute dva = (DefaultValueAttribute)defValAttribs[0];
				pa.HasDefaultValue = true;
				pa.DefaultValue = dva.Value;
			}

			return pa;
		}

		private static AddedProperty CreateAddedProperty(IPropertyHolder ph, string sPropertyName, Type kPropertyType)
		{
			AddedProperty ap = new AddedProperty(sPropertyName);
			ap.DataSource = ph;
			ap.Type = kPropertyType;
			return ap;
		}

		#endregion
	}
}
