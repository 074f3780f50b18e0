/*
 * Reads and writes attributes of the host's parts through the MagiCom instance, each named by a
 * slash path and passed as text. Reads convert that text with the type's TypeDescriptor converter
 * and writes format values in the invariant culture, so the two agree on the decimal point. It
 * also loads streams into numbered binary variables as hex text, and reads and writes a package's
 * part list as space-separated handles kept in a sorted set.
 */
using System.IO;
using System.Text;
using System.Windows.Media.Media3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Welvidor.PluginService
{

    static public class MagiComAttributeUtils
    {
        /// <summary>
        /// For int, default(T) is 0 and is not null, so a part with an empty ID attribute reads as
        /// 0 and matches only PartTypeID 0.
        /// </summary>
        public static bool IsPartOfType(string PartHandle, int PartTypeID)
        {
            return GetPartAttribute<int>(PartHandle, "/Part/Type/ID") == PartTypeID;
        }

        public static bool IsPartOfType(string PartHandle, string PartTypeDefine)
        {
            return GetPartAttribute<string>(PartHandle, "/Part/Type/Define") == PartTypeDefine;
        }

        /// <summary>
        /// For value types default(T) is not null, so an empty attribute gives 0 or false; for
        /// string and other reference types it is null, and the empty text goes to the converter
        /// instead.
        /// </summary>
        static public T GetPartAttribute<T>(string _handle, string _name)
        {
            // Forwards to the version with a default value, using the type's default
            return GetPartAttribute<T>(_handle, _name, default(T));
        }

        static public T GetPartAttribute<T>(string _handle, string _name, T _default_value)
        {
            string attValue = MagiCom.GetInstance().GetPartAtt(_handle, _name);
            var converter = TypeDescriptor.GetConverter(typeof(T));
            // Text the converter cannot parse, such as "abc" read as int, makes the converter
            // throw, and the exception reaches the caller.
            if (converter != null)
            {
                // An empty attribute gives the default value, if there is one.
                if (string.IsNullOrEmpty(attValue) && _default_value != null) return _default_value;
                // We have a converter for type T -- use it to convert the culture-invariant string to the returned type.
                return (T)converter.ConvertFromInvariantString(attValue);
            }
            else
            {
                if (_default_value != null)
                {
                    // No converter, but we have a default value.  Return that.
                    return _default_value;
                }
                else
                {
                    // No converter, and no default value.  This is a very bad idea!
                    throw new ArgumentException("Can not convert attribute from string. Generic paramter of type " + typeof(T).ToString() + " do not have a converter.");
                }
            }  
        }

        static public void SetPartAtt<T>(string _handle, string _name, T _value)
        {
            if (_value is Point3D)
            {
                // The cast through object is needed because a generic T cannot be cast straight to
                // a struct; points and vectors both go in as three coordinates.
                Point3D pt = (Point3D)(object)_value;
                MagiCom.GetInstance().SetPartAttPoint(_handle, _name, pt.X, pt.Y, pt.Z);

            }
            else if (_value is Vector3D)
            {
                Vector3D v = (Vector3D)(object)_value;
                MagiCom.GetInstance().SetPartAttPoint(_handle, _name, v.X, v.Y, v.Z);

            }
            else
            {
                // Invariant formatting writes 2.5 as "2.5" on any machine, the form that the
                // invariant conversion in GetPartAttribute reads back.
                MagiCom.GetInstance().SetPartAtt(_handle, _name, Convert.ToString(_value, CultureInfo.InvariantCulture));

            }
        }

        public static void BinVariableSetData(int ivar, Stream data_stream)
        {
            // The variable's size is set to the whole stream length before any data is written.
            MagiCom.GetInstance().SetBinVariableSize(ivar, (int)data_stream.Length);

            StringBuilder dataBuilder = new StringBuilder();

            byte[] buffer = new byte[8192]; int read;

            // Bytes are counted from Length but read from the current position. A 20000-byte
            // stream at position 0 goes in three calls, at offsets 0, 8192 and 16384, with 8192,
            // 8192 and 3616 bytes; each byte becomes two uppercase hex digits.
            int remainingBytes = (int)data_stream.Length;
            int offset = 0;
            while (remainingBytes > 0 )
            {
                read = data_stream.Read(buffer, 0, 8192);
                // If the stream ends early, for example because its position was not at the start,
                // the loop stops here.
                if (read <= 0) break;

                dataBuilder.Clear();

                for (int i = 0; i < read; i++)
                {
                    dataBuilder.Append(string.Format("{0:X2}", buffer[i]));
                }

                MagiCom.GetInstance().SetBinVariableData(ivar, offset, dataBuilder.ToString());

                offset += read;
                remainingBytes -= read;
            }


        }


        public static void BinVariableSetData(int ivar, string filename)
        {
            FileStream fs = System.IO.File.OpenRead(filename);
            try
            {
                BinVariableSetData(ivar, fs);
            }
            finally
            {
                // The file is closed even when the copy throws.
                fs.Close();
            }
        }

        public static void BinVariableFree(int ivar)
        {
            MagiCom.GetInstance().FreeBinVariable(ivar);
        }

        /// <summary>
        /// Get handle of main part
        /// </summary>
        public static string GetMainPartAtt(string PartHandle)
        {
            // A part without this attribute gives an empty string.
            return GetPartAttribute(PartHandle, "/part/package/mainpart", "");
        }


        public static SortedSet<string> GetPackageList(string mainPartHandle)
        {
            List<string> partHandleList = new List<string>();
            partHandleList.AddRange(GetPartAttribute(mainPartHandle, "/Part/Package/PartList", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList());

            // The set drops duplicate handles and orders them by the default string comparer,
            // which compares text, not numbers: "10" sorts before "9".
            SortedSet<string> packageHandleSet = new SortedSet<string>();
            partHandleList.ForEach(i => packageHandleSet.Add(i));

            return packageHandleSet;
        }

        public static void SetPackageList(string mainPartHandle, SortedSet<string> packageHandleSet)
        {
            SetPartAtt(mainPartHandle, "/Part/Package/PartList", GetPartListString(packageHandleSet));
        }

        public static string GetPartListString(SortedSet<string> partListSet)
        {
            string listString = "";

            if (partListSet.Count > 0)
            {
                foreach (string partHandle in partListSet)
                {
                    // An empty handle sorts before any other, so it comes first while listString
                    // is still empty and adds neither text nor a space; {"", "A", "B"} gives "A
                    // B".
                    if (listString != string.Empty) listString += " ";
                    if (partHandle.Length > 0)
                    {
                        listString += partHandle;
                    }
                }
            }
            return listString;
        }

        public static T GetFloorPosition<T>()
        {
            // Read with an empty handle, so no part is named.
            return GetPartAttribute<T>("", "/dwg/floor/position/wcs");
        }

    }
}
