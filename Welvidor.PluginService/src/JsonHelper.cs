/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using UTF-8 in both
 * directions.
 */
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;

namespace Welvidor.PluginService
{
    public class JsonHelper
    {
        /// <summary>
        /// Uses the argument's runtime type, so a derived instance keeps its own members. A null
        /// argument throws before anything is written.
        /// </summary>
        public static string JsonSerializer<T>(T t)
        {
            //创建一个json序列化器
            DataContractJsonSerializer ds = new DataContractJsonSerializer(t.GetType());
            //建立一个内存流
            MemoryStream ms = new MemoryStream();
            try
            {
                ds.WriteObject(ms, t);
                return System.Text.UTF8Encoding.UTF8.GetString(ms.ToArray());
            }
            finally
            {
                ms.Close();
            }
        }

        /// <summary>
        /// Reads with the declared type T, not a runtime type.
        /// </summary>
        public static T JsonDeserialize<T>(string jsonString)
        {
            DataContractJsonSerializer ds = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(jsonString));
            return (T)ds.ReadObject(ms);
        }
    }
}
