/*
 * Writes a product family to a ".qpd" file through the server, reads it back as bytes and deletes
 * it. All three methods build the path as ExportFilePath + FileName + ".qpd", so the same two
 * arguments must be passed to each, and ExportFilePath must end with a separator. The constructor
 * initializes the shared server before any export.
 */
using log4net;

using TorviLix;

using Welvidor.GlobalEntities;

using System.IO;

namespace Welvidor.PluginService
{
	public class QdpServerProductExporter : IProductExporter
	{
		/**
		* @brief  Create a new instance of this exporter and make sure the Qdb-server is initialized.
		*         Qdb server is a file reader to c++ dll.
		* @param   
		* @return
		*/

		public QdpServerProductExporter(string DatabaseDirectoryPath)
		{
			QdpServerInitializer.Initialize(DatabaseDirectoryPath);
		}

		/**
		* @brief  Internal function
		*         Export selected  FamilyID
		* @param  [in]  ExportedItem          Selected item
		*         [in]  ExportFilePath        Temp export folder path
		*         [in]  FileName              Export file name
		* @return         True in success
		*/

		public bool ExportProductFamily(ProductFamily ExportedItem, string ExportFilePath, string FileName)
		{
			// The static lock serializes exports across all exporter instances.
			lock (thisLock)
			{
				CProductSearch ProductSearch = QdpServerProductSearch.Create();
				CProductSearchItem selectedItem = new CProductSearchItem { id = ExportedItem.ID };
				 
				// For example, "C:\tmp\" and "fam1" give "C:\tmp\fam1.qpd"; the server's boolean
				// result is returned as is.
				return ProductSearch.createFamilyStreamFile(ref selectedItem, ExportFilePath + FileName + fileType);
			}
		}

		/**
		* @brief  Internal function
		*         Read the exported data
		* @param  [in] ExportFilePath        Temp file path
		*         [in] FileName              Export file name
		* @return                            Exported data array
		*/

		public byte[] GetExportData(string ExportFilePath, string FileName)
		{
			// Take stream from created file.
			return File.ReadAllBytes(ExportFilePath + FileName + fileType);
		}

		public void DeleteExport(string ExportFilePath, string FileName)
		{
			// File.Delete does not throw when the file is already gone, but it does throw when the
			// folder does not exist.
			File.Delete(ExportFilePath + FileName + fileType);
		}
		private static readonly object thisLock = new object();
		private readonly string fileType = ".qpd";
	}
}
