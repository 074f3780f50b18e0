/*
 * Deep-copies an object by round-tripping it through BinaryFormatter in memory, with a custom
 * binder steering type lookups during deserialization. It also reports this assembly's version.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Welvidor.GlobalEntities
{
    public class Utils
    {
        private sealed class SelectableDeserializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typeToDeserialize = null;

                String currentAssembly = Assembly.GetExecutingAssembly().FullName;
                // Each type name is tried first against this assembly's full name. If that fails,
                // the same full name with SeltaTo replaced by mscorlib is tried, and null is
                // returned if neither resolves.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, currentAssembly));
                if (typeToDeserialize == null)
                {
                    currentAssembly = currentAssembly.Replace("SeltaTo", "mscorlib");
                    typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, currentAssembly));
                }              
                return typeToDeserialize; // Return the object in the 'typeToDeserialize' type.                
            }
        }

        public static T DeepClone<T>(T obj) where T : class
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();

                formatter.Binder = new SelectableDeserializationBinder();

                // Every object in the graph must be serializable. Rewinding to position 0 lets
                // Deserialize read what was just written.
                formatter.Serialize(ms, obj);
                ms.Position = 0;
                return formatter.Deserialize(ms) as T;
            }
        }

        public static Version GetApplicationVersion()
        {
            if (Assembly.GetExecutingAssembly() != null)
            {
                // This is the version of the assembly containing Utils, not of the host
                // executable.
                return Assembly.GetExecutingAssembly().GetName().Version;                
            }
            return new Version("0.0.0.0");
        }
    }     
}
