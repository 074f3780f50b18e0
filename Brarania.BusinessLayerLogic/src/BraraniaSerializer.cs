/*
 * Turns product objects into text and back. Each object is written as a small JSON header naming
 * its product type, followed directly by the object's own JSON. Serialize looks up the type name
 * from the object's runtime type, and DeSerialize reads the header back to pick which concrete
 * class to build. The two static tables map the five supported product classes to their
 * ProductTypes values in each direction.
 */
using Brarania.BusinessLayerEntities;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;
using System;
using System.Collections.Generic;
using System.IO;

namespace Brarania.BusinessLayerLogic
{
	/// <summary>
	/// Generic serializer whose T is normally a common base of the five product classes, so each
	/// concrete class can be cast to T on the way back.
	/// </summary>
	public class BraraniaSerializer<T> : ISerializer<T>
	{
        /// <summary>
        /// Header prefix; it is 15 characters long, and DeSerialize uses that length to find where
        /// the type name starts.
        /// </summary>
        private string object_type_before = "{\"ObjectType\":\"";
        /// <summary>
        /// Ends the header; DeSerialize takes everything after these 3 characters as the object's
        /// JSON body.
        /// </summary>
        private string object_type_after = "\"},";

        public static Dictionary<ProductTypes, Type> FiletypeToType = new Dictionary<ProductTypes, Type>()
        {
            { ProductTypes.Hood, typeof(Hood) },
            { ProductTypes.Device, typeof(DeviceInfo) },
            { ProductTypes.Light, typeof(Light) },
            { ProductTypes.DistributionBox, typeof(DistributionBox) },
            { ProductTypes.Obstacle, typeof(Obstacle) }
        };
        public static Dictionary<Type, ProductTypes> TypeToFiletype = new Dictionary<Type, ProductTypes>()
        {
            { typeof(Hood), ProductTypes.Hood },
            { typeof(DeviceInfo), ProductTypes.Device },
            { typeof(Light), ProductTypes.Light },
            { typeof(DistributionBox), ProductTypes.DistributionBox },
            { typeof(Obstacle), ProductTypes.Obstacle }
        };

        public string Serialize(T obj)
        {
            // Uses the runtime type, not T, so a Hood passed as a base type still writes "Hood".
            // For a Hood the output starts {"ObjectType":"Hood"}, and the Hood's JSON follows. A
            // runtime type missing from TypeToFiletype throws KeyNotFoundException.
            return object_type_before + TypeToFiletype[obj.GetType()].ToString() + object_type_after + JsonHelper.JsonSerializer<T>(obj);
        }

        public T DeSerialize(string Datastring)
        {
            // Only the first line is read, so the header and body must sit on one line; anything
            // after a line break is ignored.
            var line = new StringReader(Datastring).ReadLine();
            int pos1 = line.IndexOf(object_type_before) + object_type_before.Length;
            int pos2 = line.IndexOf(object_type_after);
            // Example: for {"ObjectType":"Light"},{...}, pos1 is 15, pos2 is 20, head is "Light"
            // and body is {...}.
            var head = line.Substring(pos1, pos2 - pos1);
            var body = line.Substring(pos2 + object_type_after.Length);

            if (head == ProductTypes.Hood.ToString())
            {
                // The cast goes through object because a concrete class cannot be cast straight to
                // the open T; if T is not compatible it throws InvalidCastException.
                return (T)(object)JsonHelper.JsonDeserialize<Hood>(body);
            }
            else if (head == ProductTypes.Device.ToString())
            {
                return (T)(object)JsonHelper.JsonDeserialize<DeviceInfo>(body);
            }
            else if (head == ProductTypes.Light.ToString())
            {
                return (T)(object)JsonHelper.JsonDeserialize<Light>(body);
            }
            else if (head == ProductTypes.DistributionBox.ToString())
            {
                return (T)(object)JsonHelper.JsonDeserialize<DistributionBox>(body);
            }
            else if (head == ProductTypes.Obstacle.ToString())
            {
                return (T)(object)JsonHelper.JsonDeserialize<Obstacle>(body);
            }
            else
            {
                // Reached for any header that is not one of the five ProductTypes names, including
                // the spelling being different.
                throw new Exception("Cannot deserialize object " + head);
            }
        }
    }
}
