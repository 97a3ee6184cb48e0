/*
 * Turns an object graph into XML and back, using a shared static table so that an object reached
 * more than once is written in full only the first time; later occurrences carry just its ID. Each
 * object is written by its own public Serialize(XmlNode) method if it has one, else by its
 * PropertySet if it is an IPropertyHolder, else by XmlSerializer. Collection members follow as
 * CHILDOBJECT elements tagged with their assembly-qualified type. Reading mirrors this: objects
 * are built from the type attribute through a public parameterless constructor and then filled in.
 * The string entry points reset the shared table, so nested calls must use the XmlNode overloads.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
namespace GartaRa.Common.Controls
{
    public class GenericSerializer
    {
        public static string SerializeObject(object o)
        {
            // Reset the ID number to zero
            ms_iNextID = 0;
            // Clear the current store
            ms_kObjectStore.Clear();

            // Create the XML document
            XmlDocument kDocument = new XmlDocument();

            // Add the top-level object node
            XmlElement kObjectNode = kDocument.CreateElement("OBJECT");
            kObjectNode.SetAttribute("type", o.GetType().AssemblyQualifiedName);
            kDocument.AppendChild(kObjectNode);

            // Serialize the object
            SerializeObject(kObjectNode, o);

            // Convert the document to a string
            StringWriter kBuffer = new StringWriter();
            kDocument.Save(kBuffer);

            return kBuffer.ToString();
        }

        /// <summary>
        /// Returns true when o is already stored, with iID set to its existing number. Value types
        /// and strings never get an ID: iID stays -1 and false is returned. Lookup goes through a
        /// Hashtable, so objects that compare Equal share one ID.
        /// </summary>
        private static bool StoreObject(object o, out int iID)
        {
            bool bIsDuplicate = false;
            iID = -1;

            Type t = o.GetType();
            if (!t.IsValueType && t != typeof(string))
            {
                // If we don't already have an ID for this object then
                // generate one and store it
                if (!ms_kObjectStore.ContainsKey(o))
                {
                    // IDs count up from 0 within one top-level call, so the root gets 0 and the
                    // next reference object reached gets 1.
                    iID = ms_iNextID++;
                    ms_kObjectStore.Add(o, iID);
                }
                else
                {
                    iID = (int)ms_kObjectStore[o];
                    bIsDuplicate = true;
                }
            }

            return bIsDuplicate;
        }

        public static void SerializeObject(XmlNode kParent, object o)
        {
            if (o == null) return;

            // Check for an object reference
            int iID;
            // A repeat writes only its ID and stops: if a list holds object A twice, the first
            // CHILDOBJECT gets ID 1 and A's content, and the second gets just ID 1.
            if (StoreObject(o, out iID))
            {
                ((XmlElement)kParent).SetAttribute("ID", iID.ToString());
                return;
            }
            else if (iID != -1)
            {
                ((XmlElement)kParent).SetAttribute("ID", iID.ToString());
            }

            bool bSerialized = false;
            Type kObjectType = o.GetType();

            // The method is found by reflection, so any public method named Serialize that takes
            // one XmlNode takes over, with no interface needed.
            MethodInfo kMethod = kObjectType.GetMethod("Serialize", new Type[] { typeof(XmlNode) });
            
            if (kMethod != null)
            {
                // The object implements its own serialization handling.
                object[] args = new object[] { kParent };
                kMethod.Invoke(o, args);
                bSerialized = true;
            }
            else if (o is IPropertyHolder)
            {
                // This is an object with a property set
                ((IPropertyHolder)o).PropertySet.Serialize(kParent);
                bSerialized = true;
            }

            if (!bSerialized)
            {
                // Use the generic XML Serializer to save the object
                XmlSerializer kSerializer = new XmlSerializer(o.GetType());
                // XmlSerializer's output is parsed into its own document and then imported,
                // because nodes from another XmlDocument cannot be appended directly.
                StringWriter kStringWriter = new StringWriter();
                kSerializer.Serialize(kStringWriter, o);

                string sObjectXml = kStringWriter.ToString();
                StringReader kObjectReader = new StringReader(sObjectXml);
                XmlDocument kObjectDocument = new XmlDocument();
                kObjectDocument.Load(kObjectReader);

                kParent.AppendChild(
                    kParent.OwnerDocument.ImportNode(kObjectDocument.DocumentElement, true));
            }


            // This runs after every branch above, so both a collection's own content and its
            // members are written.
            if (o is ICollection)
            {
                foreach (object child in (ICollection) o)
                {
                    XmlElement kChildElement = XmlHelper.AppendElement(kParent, "CHILDOBJECT");
                    kChildElement.SetAttribute("type", child.GetType().AssemblyQualifiedName);
                    SerializeObject(kChildElement, child);
                }
            }
        }

        public static object CreateDefaultObject(string s)
        {
            return CreateDefaultObject(Type.GetType(s));
        }

        public static object CreateDefaultObject(Type t)
        {
            object o = null;

            if (t != null)
            {
                // If the class type has a default constructor
                // then we can use this object
                ConstructorInfo kConstructor = t.GetConstructor(Type.EmptyTypes);
                // Only a public parameterless constructor is used, and a type name that
                // Type.GetType cannot resolve also gives null; callers then skip the body or add
                // null.
                if (kConstructor != null)
                {
                    o = kConstructor.Invoke(null);
                }
            }

            return o;
        }

        public static object UnserializeObject(string s)
        {
            // Reset the ID number to zero
            ms_iNextID = 0;
            // Clear the object store
            ms_kObjectStore.Clear();

            XmlDocument kDocument = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities named in the
            // input; malformed XML returns null below instead of throwing.
            kDocument.XmlResolver = null;
            StringReader kReader = new StringReader(s);

            try
            {
                kDocument.Load(kReader);
            }
            catch (XmlException)
            {
                return null;
            }

            object kObject =
                CreateDefaultObject(kDocument.DocumentElement.GetAttribute("type"));

            if (kObject != null)
            {
                // The root object comes from the type attribute written by
                // SerializeObject(string); if it cannot be created, null is returned and the body
                // is never read.
                UnserializeObject(kDocument.DocumentElement, kObject.GetType(), ref kObject);
            }

            return kObject;
        }

        public static void UnserializeObject(XmlNode kParent, Type t, ref object o)
        {
            // o is passed by ref because it may be replaced, either by an earlier object with the
            // same ID or by a fresh instance from XmlSerializer.
            if (o == null && t == null)
            {
                // We don't have an object and we don't have
                // enough information to create one
                return;
            }
            if (o != null && t == null)
            {
                t = o.GetType();
            }

            // Check for an object reference
            int iID = -1;
            if (((XmlElement)kParent).HasAttribute("ID"))
            {
                iID = int.Parse(((XmlElement)kParent).GetAttribute("ID"));
                // A known ID means this node only refers back: the default instance the caller
                // just built is discarded, after DestroyRemote if it is a GenericPropertyHolder,
                // and the stored object is returned in its place.
                if (ms_kObjectStore.ContainsKey(iID))
                {
                    // The old object is getting thrown away, so
                    // tell it to clean itself up
                    if (o is GenericPropertyHolder)
                    {
                        ((GenericPropertyHolder)o).DestroyRemote();
                    }

                    o = ms_kObjectStore[iID];
                    return;
                }
                if (o != null)
                {
                    // The object is stored before its body is read, so nodes nested inside it that
                    // refer back to this ID find it.
                    ms_kObjectStore[iID] = o;
                }
            }

            bool bUnserialized = true;

            // If we already have an object, see if its
            // class can handle its own serialization
            if (o != null)
            {
                MethodInfo kMethod = t.GetMethod("Unserialize", new Type[] { typeof(XmlNode) });
                if (kMethod != null)
                {
                    // The object implements its own serialization handling.
                    object[] args = new object[] { kParent };
                    kMethod.Invoke(o, args);
                    bUnserialized = false;
                }
                else if (o is IPropertyHolder)
                {

                    ((IPropertyHolder)o).PropertySet.Unserialize(kParent);
                    bUnserialized = false;
                }
            }

            // Only the first child node is handed to XmlSerializer, matching the single element
            // appended when serializing; this path also runs when o was null and only t was given.
            if (bUnserialized && kParent.HasChildNodes)
            {
                // Create a new XML Document to hold the nodes
                XmlDocument kXmlDocument = new XmlDocument();
                kXmlDocument.AppendChild(
                    kXmlDocument.ImportNode(kParent.FirstChild, true));

                StringWriter kStringWriter = new StringWriter();
                kXmlDocument.Save(kStringWriter);

                string sXml = kStringWriter.ToString();

                // Generically serialize the object
                XmlSerializer kSerializer = new XmlSerializer(t);
                StringReader kStringReader = new StringReader(sXml);
                o = kSerializer.Deserialize(kStringReader);
            }

            if (iID > -1 && o != null)
            {
                ms_kObjectStore[iID] = o;
            }

            // Child order is kept, and a child whose type cannot be created is added as null, so
            // the list length still matches the number of CHILDOBJECT elements.
            if (o != null && o is IList)
            {
                XmlNodeList kNodeList = kParent.SelectNodes("CHILDOBJECT");
                foreach(XmlElement kChildNode in kNodeList)
                {
                    string sClassName = kChildNode.GetAttribute("type");

                    object child = CreateDefaultObject(sClassName);

                    if (child != null)
                    {
                        UnserializeObject(kChildNode, child.GetType(), ref child);
                    }

                    ((IList)o).Add(child);
                }
            }

            // If the top-level object was serialized with an ID
            // store it for future back-referencing
            if (iID > -1)
            {
                // Unlike the store above, this also runs when o is null, so the ID then maps to
                // null for any later reference.
                ms_kObjectStore[iID] = o;
            }
        }

        private static int ms_iNextID = 0;
        private static Hashtable ms_kObjectStore = new Hashtable();
    }
}
