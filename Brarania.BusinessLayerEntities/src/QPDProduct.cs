/*
 * Base of every Brarania product: its identity and geometry parameters on the product-data server
 * (IQpdProduct), its placement in the drawing (IProductGeometry) and its preview picture. The
 * parameters are kept as the "K=V;" string that the products build; GenerateQpdParamsDic,
 * OverwriteQPDParam and IsRectangleProduct read and change that string. The data members are what a
 * saved package and the drawing's XData carry back; the handle is read again from the drawing and
 * the picture is made again on demand, so neither is carried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Media.Media3D;
using Welvidor.GlobalEntities;

namespace Brarania.BusinessLayerEntities
{
    [Serializable]
    [DataContract]
    public abstract class QPDProduct : IQpdProduct, IProductGeometry
    {
        [NonSerialized]
        private MemoryStream mImage;

        #region IQpdProduct
        [DataMember]
        public string QpdServerID { get; set; }
        [DataMember]
        public string QpdClassId { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public string QpdParams { get; set; }
        [DataMember]
        public string InfoTextId { get; set; }
        public string Handle { get; set; }
        #endregion

        #region IProductGeometry
        [DataMember]
        public Point3D Position { get; set; }
        [DataMember]
        public Vector3D Direction { get; set; }
        [DataMember]
        public Vector3D Normal { get; set; }
        #endregion

        /// <summary>Preview picture (PNG) from the product-data server.</summary>
        public MemoryStream Image
        {
            get { return mImage; }
            set { mImage = value; }
        }

        /// <summary>The parameters the geometry is drawn with; by default the stored ones.</summary>
        public virtual string GenerateQPDParams()
        {
            return QpdParams;
        }

        /// <summary>
        /// The generated parameters by name. Empty entries and entries without '=' are skipped;
        /// a name given twice keeps its last value.
        /// </summary>
        public Dictionary<string, string> GenerateQpdParamsDic()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in SplitQpdParams(GenerateQPDParams()))
            {
                dic[pair.Key] = pair.Value;
            }
            return dic;
        }

        /// <summary>
        /// The stored parameters with the named one set to value, in place if present, else
        /// appended. The result is returned; QpdParams is left for the caller to assign.
        /// </summary>
        public string OverwriteQPDParam(string name, string value)
        {
            StringBuilder sb = new StringBuilder();
            bool written = false;
            foreach (KeyValuePair<string, string> pair in SplitQpdParams(QpdParams))
            {
                if (pair.Key != name)
                {
                    sb.AppendFormat("{0}={1};", pair.Key, pair.Value);
                }
                else if (!written)
                {
                    sb.AppendFormat("{0}={1};", name, value);
                    written = true;
                }
            }
            if (!written)
            {
                sb.AppendFormat("{0}={1};", name, value);
            }
            return sb.ToString();
        }

        /// <summary>A rectangular connection: width B and height H, and no diameter D.</summary>
        public bool IsRectangleProduct()
        {
            Dictionary<string, string> dic = GenerateQpdParamsDic();
            return !dic.ContainsKey("D") && dic.ContainsKey("B") && dic.ContainsKey("H");
        }

        private static List<KeyValuePair<string, string>> SplitQpdParams(string qpdParams)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(qpdParams))
            {
                return pairs;
            }
            foreach (string entry in qpdParams.Split(';'))
            {
                int equals = entry.IndexOf('=');
                if (equals > 0)
                {
                    pairs.Add(new KeyValuePair<string, string>(entry.Substring(0, equals).Trim(), entry.Substring(equals + 1).Trim()));
                }
            }
            return pairs;
        }
    }
}
