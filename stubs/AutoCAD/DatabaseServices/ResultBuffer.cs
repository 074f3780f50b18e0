/* Stand-in for the CAD host's .NET API: DatabaseServices.ResultBuffer, TypedValue and DxfCode, lists of coded values such as extended data. */
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }
    }

    public class ResultBuffer : IDisposable
    {
        private readonly List<TypedValue> m_Values;

        public ResultBuffer(params TypedValue[] values)
        {
            m_Values = new List<TypedValue>(values);
        }

        public void Add(TypedValue value)
        {
            m_Values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return m_Values.ToArray();
        }

        /// <summary>
        /// Dispose does nothing in this stub, while the host's ResultBuffer releases the native
        /// value chain it wraps.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
