/* Stand-in for the CAD host's .NET API: DatabaseServices.TransactionManager and Transaction, opening objects of the in-memory store.
 * Changes apply to the objects at once; Commit and Abort only end the transaction.
 */
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = id.IsNull ? null : id.Database.Find(id);
            if (obj == null)
            {
                throw new InvalidOperationException("The object " + id + " is not in the database.");
            }
            return obj;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            return GetObject(id, mode);
        }

        // The object joined the database when it was appended to its table or block.
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        public void Abort()
        {
        }

        public void Dispose()
        {
        }
    }
}
