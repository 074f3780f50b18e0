/* Stand-in for the CAD host's .NET API: DatabaseServices.ObjectId, Handle and OpenMode, the keys of the in-memory object store. */
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    // A drawing-wide object key; its text is the hexadecimal form that the callers store and parse back.
    public struct Handle
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public override string ToString()
        {
            return Value.ToString("X");
        }
    }

    // Points at one object of one database; new ObjectId() points at nothing.
    public struct ObjectId
    {
        internal ObjectId(Database database, long handle)
        {
            Database = database;
            Handle = new Handle(handle);
        }

        internal Database Database { get; }

        public Handle Handle { get; }

        public bool IsNull
        {
            get { return Database == null; }
        }

        public bool IsValid
        {
            get { return Database != null && Database.Find(this) != null; }
        }

        public override string ToString()
        {
            return "(" + Handle.Value + ")";
        }
    }
}
