/*
 * Moves product packages between the CAD host and a line-based text file. The select and import
 * calls fetch products through one shared QpdService and store the result in m_Package, replacing
 * it each time. SaveToFile writes a file whose first line is the application version, whose second
 * is the product code and which holds one serialized product per line after that.
 * GetPackageFromFile reads the same layout back. Failures are passed to m_ErrorHandler rather than
 * thrown to the caller.
 */
using Brarania.BusinessLayerEntities;
using log4net;
using Welvidor.GlobalEntities;
using Welvidor.PluginService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Brarania.BusinessLayerLogic
{
    public class ProductPackageService
    {
        // Private instance fields
        private QpdService m_QpdServiceImpl;

        // Public instance fields
        public IErrorHandler m_ErrorHandler;
        /// <summary>
        /// Holds the package built by the latest SelectObjectFromCAD or ImportObjectsFromCAD call;
        /// the file methods neither read nor set it.
        /// </summary>
        public ProductPackage m_Package;

        private static readonly ILog Log = LogManager.GetLogger(typeof(ProductPackageService));

        #region CONSTRUCTOR
        public ProductPackageService(IErrorHandler errHandler)
        {
            m_ErrorHandler = errHandler;
            // Created once per instance, so selection and import share the same QpdService.
            m_QpdServiceImpl = new QpdService(m_ErrorHandler, "Brarania", "BelviLix plugin for Brarania", "BelviLix plugin for BraraniaTemps");
        }
        #endregion CONSTRUCTOR

        #region PUBLIC METHODS

        /// <summary>
        /// Forwards the scheduler to the QpdService, which fills the package's product list, and
        /// returns null if anything throws.
        /// </summary>
        public ProductPackage SelectObjectFromCAD(TaskScheduler backToMainThread)
        {
            // Reset before the call, so after a failure m_Package holds an empty package even
            // though the caller receives null.
            m_Package = new ProductPackage();

            try
            {
                m_Package.products = m_QpdServiceImpl.SelectQpdProductFromAutocad<QPDProduct>(new BraraniaSerializer<QPDProduct>(), backToMainThread);

                Log.InfoFormat("ProductPackageService::SelectObjectFromCAD(): {0} objects selected from ACAD", m_Package.products.Count);
            }
            catch (Exception e)
            {
                m_ErrorHandler.AddError(e);
                return null;
            }
            return m_Package;
        }

        /// <summary>
        /// Same flow as SelectObjectFromCAD, but the product list comes from the QpdService import
        /// call.
        /// </summary>
        public ProductPackage ImportObjectsFromCAD(TaskScheduler backToMainThread)
        {
            m_Package = new ProductPackage();

            try
            {
                m_Package.products = m_QpdServiceImpl.ImportQpdProductsFromAutocad<QPDProduct>(new BraraniaSerializer<QPDProduct>(), backToMainThread);

                Log.InfoFormat("ProductPackageService::ImportObjectsFromCAD(): {0} objects imported from ACAD", m_Package.products.Count);
            }
            catch (Exception e)
            {
                m_ErrorHandler.AddError(e);
                return null;
            }
            return m_Package;
        }

        /// <summary>
        /// All products are serialized before the file is opened, so a serializer exception leaves
        /// any existing file untouched; FileMode.Create truncates an existing file only after that.
        /// Any exception is reported as a CustomException naming the path, and the original
        /// exception is not kept.
        /// </summary>
        public void SaveToFile(ProductPackage package, string filePath)
        {
            try
            {
                List<string> serializedObjects = new List<string>();

                foreach(QPDProduct productQpd in package.products)
                {
                    BraraniaSerializer<QPDProduct> serializer = new BraraniaSerializer<QPDProduct>();
                    serializedObjects.Add(serializer.Serialize(productQpd));
                }


                // Create a file 
                using (FileStream fs = File.Open(filePath, FileMode.Create))
                {
                    StreamWriter writer = new StreamWriter(fs);

                    // First write application version to track possible changes
                    writer.WriteLine(Utils.GetApplicationVersion().ToString());
                    // The second line is the product code; GetPackageFromFile expects exactly this
                    // order.
                    writer.WriteLine(package.ProductCode);

                    // Now write each QPD string to individual line
                    foreach (string element in serializedObjects)
                    {
                        writer.WriteLine(element);
                    }

                    writer.Flush();
                    writer.Close();
                    fs.Close();
                    Log.Info(String.Format("ProductPackageService::SaveToFile(): {0} objects saved to the file {1}", serializedObjects.Count, filePath));
                }
            }
            catch (Exception)
            {
                m_ErrorHandler.AddError(new CustomException(String.Format("File cannot be saved to {0}", filePath)));
            }
        }

        /// <summary>
        /// Returns the package even after an error, holding whatever was read before the failure,
        /// unlike the CAD methods, which return null.
        /// </summary>
        public ProductPackage GetPackageFromFile(string filePath)
        {
            ProductPackage package = new ProductPackage();
            // Open file with streamreader
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    BraraniaSerializer<QPDProduct> deserializer = new BraraniaSerializer<QPDProduct>();

                    StreamReader stream = new StreamReader(fs);
                    // A missing or malformed first line makes the Version constructor throw, and
                    // that exception goes to the error handler.
                    Version ver = new Version(stream.ReadLine());
                    if (Utils.GetApplicationVersion() < ver)
                    {
                        // This assembly is somehow older than ini file
                        throw new CustomException(String.Format("File is created by newer version of the application.\nFile {0} cannot be opened. \n Please download updated version of the plugin from: https://portal.example/download/ProductSearch?searchStr=Brarania&categoryId=3.", filePath));
                    }

                    // Read code to package definition
                    package.ProductCode = stream.ReadLine();

                    // Pass rest of the package back to product
                    while (!stream.EndOfStream)
                    {
                        package.products.Add(deserializer.DeSerialize(stream.ReadLine()));
                    }

                    fs.Close();
                    Log.Info(String.Format("ProductPackageService::GetPackageFromFile(): {0} objects loaded from the file {1}", package.products.Count, filePath));
                }
            }
            catch (Exception e)
            {
                m_ErrorHandler.AddError(e);
            }
            // Each line after the product code has been passed to the deserializer as one product.
            return package;
        }
        #endregion PUBLIC METHODS
    }
}
