/* Stand-in for the CAD host's .NET API: DatabaseServices.Database, a drawing held in memory as objects keyed by handle. */
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> m_Objects = new Dictionary<long, DBObject>();
        private long m_NextHandle = 1;

        // The stand-in always builds the tables and the layer "0" that a new drawing starts with.
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager();
            BlockTable blocks = new BlockTable();
            BlockTableId = Add(blocks);
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            LayerTable layers = new LayerTable();
            LayerTableId = Add(layers);
            Clayer = layers.Add(new LayerTableRecord { Name = "0" });
            TextStyleTableId = Add(new TextStyleTable());
            RegAppTableId = Add(new RegAppTable());
        }

        public TransactionManager TransactionManager { get; }

        public ObjectId BlockTableId { get; }

        public ObjectId LayerTableId { get; }

        public ObjectId TextStyleTableId { get; }

        public ObjectId RegAppTableId { get; }

        // The current layer.
        public ObjectId Clayer { get; set; }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (!m_Objects.ContainsKey(objHandle.Value))
            {
                throw new InvalidOperationException("Unknown handle " + objHandle);
            }
            return new ObjectId(this, objHandle.Value);
        }

        // Reading drawing-exchange files is the host's work; the stand-in reads nothing.
        public void DxfIn(string fileName, string logFilename)
        {
        }

        // Makes a block of the given name in this drawing (or returns the one that exists); the stand-in copies no geometry.
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            BlockTable blocks = (BlockTable)Find(BlockTableId);
            if (blocks.Has(blockName))
            {
                return blocks[blockName];
            }
            return blocks.Add(new BlockTableRecord { Name = blockName });
        }

        public void Dispose()
        {
        }

        internal ObjectId Add(DBObject obj)
        {
            long handle = m_NextHandle++;
            m_Objects.Add(handle, obj);
            obj.ObjectId = new ObjectId(this, handle);
            return obj.ObjectId;
        }

        internal DBObject Find(ObjectId id)
        {
            DBObject obj;
            return m_Objects.TryGetValue(id.Handle.Value, out obj) ? obj : null;
        }
    }
}
