/*
 * Keeps two static lookup tables between remote type names, given as strings, and local .NET
 * types. The static constructor fills them, and AddMapping extends them at run time. Several
 * remote spellings, such as the pointer and const forms of char strings, point to the same local
 * type, while the reverse table holds a single name per local type. GenericPropertyHolder uses
 * GetRemoteTypeFromType to pick which remote properties to add when it builds a PropertySet.
 */
using System;
using System.Collections;
using System.Drawing;

using Belief.Math3D;
using GartaRa.Common.Utils;

namespace GartaRa.Common.Controls.ViewPanel
{
    public class RemoteTypeRegistry
    {
        /// <summary>
        /// Public, so callers can read or change it directly; the remote-to-local table below is
        /// reachable only through the static methods.
        /// </summary>
        public static Hashtable LocalToRemoteTypeTable;
        private static Hashtable RemoteToLocalTypeTable;

        static RemoteTypeRegistry()
        {
            LocalToRemoteTypeTable = new Hashtable();
            RemoteToLocalTypeTable = new Hashtable();

            // remote int <--> local int
            RemoteToLocalTypeTable["int"] = typeof(System.Int32);
            RemoteToLocalTypeTable["RwInt32"] = typeof(System.Int32);

            // remote real <--> local float
            RemoteToLocalTypeTable["float"] = typeof(System.Single);
            RemoteToLocalTypeTable["RwReal"] = typeof(System.Single);

            // remote bool <--> local bool
            RemoteToLocalTypeTable["RwBool"] = typeof(System.Boolean);
            RemoteToLocalTypeTable["bool"] = typeof(System.Boolean);

            // remote string <--> local string
            RemoteToLocalTypeTable["char*"] = typeof(System.String);
            RemoteToLocalTypeTable["const char*"] = typeof(System.String);
            RemoteToLocalTypeTable["char *"] = typeof(System.String);
            RemoteToLocalTypeTable["const char *"] = typeof(System.String);

            // remote matrix <--> local matrix
            RemoteToLocalTypeTable["RwMatrix3"] = typeof(Belief.Math3D.Matrix);

            // remote vector3d/point3 <--> local vector3d
            RemoteToLocalTypeTable["Point3"] = typeof(Belief.Math3D.Vector3D);
            RemoteToLocalTypeTable["RwV3d"] = typeof(Belief.Math3D.Vector3D);

            // remote vector2d/point2 <--> local vector2d
            RemoteToLocalTypeTable["Point2"] = typeof(Belief.Math3D.Vector2D);
            RemoteToLocalTypeTable["RwV2d"] = typeof(Belief.Math3D.Vector2D);

            // remote color4 <-->local color4
            RemoteToLocalTypeTable["RwRGBA"] = typeof(Color4);

            // remote colorsingle <--> local colorsingle
            RemoteToLocalTypeTable["RwRGBAReal"] = typeof(ColorSingle);

            // remote ranges <--> local ranges
            RemoteToLocalTypeTable["RangeFloat*"] = typeof(FloatRange);
            RemoteToLocalTypeTable["RangeInt*"] = typeof(IntRange);
            RemoteToLocalTypeTable["RangeFloat"] = typeof(FloatRange);
            RemoteToLocalTypeTable["RangeInt"] = typeof(IntRange);

            // remote TGPropertyContainer <--> local GenericPropertyContainer 
            RemoteToLocalTypeTable["TGPropertyContainer"] = typeof(GenericPropertyContainer);


            // Only a few local types get a remote name here; the scalar, string, vector, matrix
            // and color types are mapped in the remote-to-local direction only.
            LocalToRemoteTypeTable[typeof(TeslaCamera)] = "Camera";
            LocalToRemoteTypeTable[typeof(TeslaWorld)] = "Region";
            LocalToRemoteTypeTable[typeof(FloatRange)] = "RangeFloat*";
            LocalToRemoteTypeTable[typeof(IntRange)] = "RangeInt*";
            // Assigning the same key again replaces the earlier value, so FloatRange ends up
            // mapped to "RangeFloat" and IntRange to "RangeInt", not the pointer forms.
            LocalToRemoteTypeTable[typeof(FloatRange)] = "RangeFloat";
            LocalToRemoteTypeTable[typeof(IntRange)] = "RangeInt";
            LocalToRemoteTypeTable[typeof(GenericPropertyContainer)] = "TGPropertyContainer";
        }

        /// <summary>
        /// Writes both directions. If localType already had a remote name, that name is replaced,
        /// while any other remote names pointing to the same local type stay.
        /// </summary>
        public static void AddMapping(System.Type localType, string sRemoteName)
        {
            AddRemoteToLocalMapping(sRemoteName, localType);
            AddLocalToRemoteMapping(localType, sRemoteName);
        }

        public static void AddRemoteToLocalMapping(string sRemoteName, System.Type localType)
        {
            RemoteToLocalTypeTable[sRemoteName] = localType;
        }

        public static void AddLocalToRemoteMapping(System.Type localType, string sRemoteName)
        {
            LocalToRemoteTypeTable[localType] = sRemoteName;
        }

        public static System.Type GetTypeFromRemoteType(string sRemoteType)
        {
            // The Hashtable indexer yields null for a missing key, so an unregistered remote name
            // returns null rather than throwing.
            System.Type t = (System.Type)RemoteToLocalTypeTable[sRemoteType];
            
            return t;
        }

        public static string GetRemoteTypeFromType(System.Type localType)
        {
            string sRemoteName = (string)LocalToRemoteTypeTable[localType];
            // Unregistered local types report the fixed name "unknown" instead of null.
            if (sRemoteName == null)
            {
                sRemoteName = "unknown";
            }

            return sRemoteName;
        }
    }
}
