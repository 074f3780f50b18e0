/* Stand-in for the CAD host's .NET API: DatabaseServices.DBObject, an object of the drawing with its key and extended data. */
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class DBObject : IDisposable
    {
        // Extended data: the values that follow each application name, by that name.
        private readonly Dictionary<string, List<TypedValue>> m_XData = new Dictionary<string, List<TypedValue>>();

        public ObjectId ObjectId { get; internal set; }

        public ObjectId Id
        {
            get { return ObjectId; }
        }

        public Handle Handle
        {
            get { return ObjectId.Handle; }
        }

        // Each application-name value (1001) starts a group that replaces that application's earlier data.
        public ResultBuffer XData
        {
            set
            {
                List<TypedValue> group = null;
                foreach (TypedValue tv in value.AsArray())
                {
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    {
                        group = new List<TypedValue>();
                        m_XData[(string)tv.Value] = group;
                    }
                    else if (group != null)
                    {
                        group.Add(tv);
                    }
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            List<TypedValue> group;
            if (!m_XData.TryGetValue(applicationName, out group))
            {
                return null;
            }
            ResultBuffer buffer = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, applicationName));
            group.ForEach(buffer.Add);
            return buffer;
        }

        public void UpgradeOpen()
        {
        }

        public void Dispose()
        {
        }
    }
}
