/* Stand-in for the CAD host's .NET API: ApplicationServices.DocumentCollection, Document and DocumentLock.
 * The manager holds one active document over an in-memory database; the stand-in runs no command line.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public enum DocumentLockMode
    {
        ExclusiveWrite,
        ProtectedAutoWrite
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public Document Document { get; }
    }

    public class DocumentCollection
    {
        // The stand-in opens and switches no documents, so these are never raised.
#pragma warning disable CS0067
        public event EventHandler<DocumentCollectionEventArgs> DocumentActivated;

        public event EventHandler<DocumentCollectionEventArgs> DocumentCreated;
#pragma warning restore CS0067

        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        public Document()
        {
            Database = new Database(true, false);
        }

        public Database Database { get; }

        public Editor Editor { get; } = new Editor();

        public TransactionManager TransactionManager
        {
            get { return Database.TransactionManager; }
        }

        public DocumentLock LockDocument()
        {
            return new DocumentLock();
        }

        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails)
        {
            return new DocumentLock();
        }

        // The stand-in has no command line: the text is not run.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
