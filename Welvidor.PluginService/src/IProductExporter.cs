/*
 * Exports a product family to a named file under a path, reads that export back as bytes, and
 * deletes it.
 */
using Welvidor.GlobalEntities;
using System;

namespace Welvidor.PluginService
{
    public interface IProductExporter
    {
        bool ExportProductFamily(ProductFamily ExportedItem, String ExportFilePath, String FileName);
        byte[] GetExportData(String ExportFilePath, String FileName);
        void DeleteExport(String ExportFilePath, string FileName);
    }
}
