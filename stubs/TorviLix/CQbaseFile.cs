/* Stand-in for the native product-data server's record database, Qbase CQbaseFile and CQbRecord (not rebuilt: a small replacement).
 * Records are found by a key type and an id and carry attributes by id: strings, string arrays,
 * structures and structure arrays (kept as the structures' marshalled bytes), plus one attachment.
 * A fetched or created record is a working copy until saveRec stores it and rewrites the file. The
 * file is this stand-in's own binary format; the data-dictionary file is not read, since each
 * record keeps its own attribute ids and kinds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Qbase
{
    public class CQbRecord
    {
        internal Dictionary<short, object> attributes = new Dictionary<short, object>();
        internal byte[] attachment;

        internal CQbRecord Copy()
        {
            return new CQbRecord { attributes = new Dictionary<short, object>(attributes), attachment = attachment };
        }
    }

    public class CQbaseFile
    {
        private string filePath;
        private Dictionary<string, CQbRecord> records = new Dictionary<string, CQbRecord>();
        private string currentKey;
        private CQbRecord current;

        public bool openDatabase(string ddqFilePath, string qbaseFilePath, bool create)
        {
            closeDatabase();
            string path = qbaseFilePath.Replace('\\', Path.DirectorySeparatorChar);
            if (!create && !File.Exists(path))
                return false;
            filePath = path;
            if (create)
                Write();
            else
                Read();
            return true;
        }

        public void closeDatabase()
        {
            filePath = null;
            records.Clear();
            currentKey = null;
            current = null;
        }

        public bool fetchEqualRec(uint key, string id)
        {
            CQbRecord found;
            bool exists = records.TryGetValue(key + ":" + id, out found);
            currentKey = exists ? key + ":" + id : null;
            current = exists ? found.Copy() : null;
            return exists;
        }

        public bool createRec(uint key, string id)
        {
            if (filePath == null || records.ContainsKey(key + ":" + id))
                return false;
            currentKey = key + ":" + id;
            current = new CQbRecord();
            return true;
        }

        public bool saveRec()
        {
            if (current == null)
                return false;
            records[currentKey] = current.Copy();
            Write();
            return true;
        }

        public void copyRecTo(ref CQbRecord record)
        {
            record = current == null ? null : current.Copy();
        }

        public void copyRecFrom(CQbRecord record)
        {
            if (current != null && record != null)
                current = record.Copy();
        }

        public bool getStr(short attributeId, ref string value) { return Get(attributeId, ref value); }
        public bool setStr(short attributeId, string value) { return Set(attributeId, value); }

        public bool getStrArray(short attributeId, ref string[] values)
        {
            string[] stored = null;
            if (!Get(attributeId, ref stored))
                return false;
            values = (string[])stored.Clone();
            return true;
        }

        public bool setStrArray(short attributeId, string[] values) { return Set(attributeId, values == null ? null : values.Clone()); }

        public object getStruct(short attributeId, Type type)
        {
            byte[] bytes = null;
            return Get(attributeId, ref bytes) ? FromBytes(bytes, type) : null;
        }

        public bool setStruct(short attributeId, object value)
        {
            return Set(attributeId, value == null ? null : ToBytes(value));
        }

        public object getStructArray(short attributeId, Type type)
        {
            byte[][] items = null;
            return Get(attributeId, ref items) ? items.Select(b => FromBytes(b, type)).ToArray() : null;
        }

        public bool setStructArray(short attributeId, object[] values)
        {
            return Set(attributeId, values == null ? null : values.Select(ToBytes).ToArray());
        }

        public bool getAttachment(ref MemoryStream stream)
        {
            if (current == null)
                return false;
            stream = new MemoryStream(current.attachment ?? new byte[0]);
            return current.attachment != null;
        }

        public bool setAttachment(MemoryStream stream)
        {
            if (current == null)
                return false;
            current.attachment = stream == null ? null : stream.ToArray();
            return true;
        }

        private bool Get<T>(short attributeId, ref T value) where T : class
        {
            object stored;
            if (current == null || !current.attributes.TryGetValue(attributeId, out stored) || !(stored is T))
                return false;
            value = (T)stored;
            return true;
        }

        private bool Set(short attributeId, object value)
        {
            if (current == null)
                return false;
            if (value == null)
                current.attributes.Remove(attributeId);
            else
                current.attributes[attributeId] = value;
            return true;
        }

        private static byte[] ToBytes(object structure)
        {
            byte[] bytes = new byte[Marshal.SizeOf(structure.GetType())];
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try { Marshal.StructureToPtr(structure, handle.AddrOfPinnedObject(), false); }
            finally { handle.Free(); }
            return bytes;
        }

        private static object FromBytes(byte[] bytes, Type type)
        {
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try { return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type); }
            finally { handle.Free(); }
        }

        // File: "QBS1", record count, then per record its key, attribute count, each attribute as
        // id, kind (1 string, 2 string array, 3 structure, 4 structure array) and value, and the
        // attachment length (-1 for none) and bytes.
        private void Write()
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(filePath)))
            {
                writer.Write("QBS1");
                writer.Write(records.Count);
                foreach (var record in records)
                {
                    writer.Write(record.Key);
                    writer.Write(record.Value.attributes.Count);
                    foreach (var attribute in record.Value.attributes)
                    {
                        writer.Write(attribute.Key);
                        object value = attribute.Value;
                        writer.Write((byte)(value is string ? 1 : value is string[] ? 2 : value is byte[] ? 3 : 4));
                        if (value is string)
                            writer.Write((string)value);
                        else if (value is string[])
                            WriteArray(writer, (string[])value, writer.Write);
                        else if (value is byte[])
                            WriteBytes(writer, (byte[])value);
                        else
                            WriteArray(writer, (byte[][])value, b => WriteBytes(writer, b));
                    }
                    WriteBytes(writer, record.Value.attachment);
                }
            }
        }

        private void Read()
        {
            records.Clear();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
            {
                if (reader.BaseStream.Length == 0 || reader.ReadString() != "QBS1")
                    throw new InvalidDataException("Not a record database: " + filePath);
                for (int count = reader.ReadInt32(); count > 0; count--)
                {
                    string key = reader.ReadString();
                    CQbRecord record = new CQbRecord();
                    for (int attributes = reader.ReadInt32(); attributes > 0; attributes--)
                    {
                        short id = reader.ReadInt16();
                        byte kind = reader.ReadByte();
                        record.attributes[id] = kind == 1 ? reader.ReadString() : kind == 2 ? (object)ReadArray(reader, reader.ReadString)
                            : kind == 3 ? ReadBytes(reader) : (object)ReadArray(reader, () => ReadBytes(reader));
                    }
                    record.attachment = ReadBytes(reader);
                    records[key] = record;
                }
            }
        }

        private static void WriteArray<T>(BinaryWriter writer, T[] items, Action<T> write)
        {
            writer.Write(items.Length);
            foreach (T item in items)
                write(item);
        }

        private static T[] ReadArray<T>(BinaryReader reader, Func<T> read)
        {
            T[] items = new T[reader.ReadInt32()];
            for (int i = 0; i < items.Length; i++)
                items[i] = read();
            return items;
        }

        private static void WriteBytes(BinaryWriter writer, byte[] bytes)
        {
            writer.Write(bytes == null ? -1 : bytes.Length);
            if (bytes != null)
                writer.Write(bytes);
        }

        private static byte[] ReadBytes(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return length < 0 ? null : reader.ReadBytes(length);
        }
    }
}
