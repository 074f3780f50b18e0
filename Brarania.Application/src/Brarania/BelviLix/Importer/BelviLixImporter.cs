/*
 * Imports a loaded Brarania package into the BelviLix project open in the CAD host. Each supply
 * device goes into the chosen supply system and each extract device into the chosen extract system:
 * its product family is exported from the product database to a .qpd stream and added to the
 * project under the user code first, then the device is created with its airflow. The hood and the
 * other products become custom objects with their qmodel geometry and the Brarania data in XData,
 * as the tabs place them. The package keeps its layout, lifted so that the hood (or else the first
 * product) sits at the installation height; info texts are written only when asked for. The user
 * then places everything in one drag, and cancelling erases it. Errors are thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Brarania.Application.Model;
using Brarania.BusinessLayerEntities;
using Brarania.BusinessLayerLogic;
using Welvidor;
using Welvidor.GlobalEntities;
using Welvidor.IRTParams;
using Welvidor.PluginService;
using Light = Brarania.BusinessLayerEntities.Light;

namespace Brarania.BelviLix.Importer
{
    public class BelviLixImporter
    {
        private const string ManufacturerID = "Brarania";
        private const string ApplicationName = "BelviLix plugin for Brarania";
        private const string ApplicationTempFolder = "BelviLix plugin for BraraniaTemps";
        private const string TextStyle = "BraraniaTextStyle";
        /// <summary>
        /// The system that the tabs create their custom objects in.
        /// </summary>
        private const string CustomObjectSystemID = "1";

        /// <summary>
        /// Device products already added to the project, by server ID, with the user code each got.
        /// </summary>
        private readonly Dictionary<string, string> m_UserCodes = new Dictionary<string, string>();

        public void ImportPackageToBelviLix(ImportInfo importInfo, ProductPackage package)
        {
            QPDProduct reference = package.GetAllHoods().FirstOrDefault() ?? package.products.FirstOrDefault();
            if (reference == null)
            {
                return;
            }
            Vector3D lift = new Vector3D(0, 0, importInfo.InstallationHeight_mm - reference.Position.Z);

            AutocadHandles handles = new AutocadHandles();
            foreach (QPDProduct product in package.products)
            {
                product.Position = product.Position + lift;
                product.InfoTextId = null;
                DeviceInfo device = product as DeviceInfo;
                string handle = device != null ? CreateDevice(device, importInfo) : CreateCustomObject(product);
                handles.Add(handle);

                if (importInfo.InsertTexting && CreateInfoText(product))
                {
                    handles.Add(product.InfoTextId);
                }
                if (device == null)
                {
                    AutoCADUtils.SetXData(handle, ApplicationName, "ExpData", new BraraniaSerializer<QPDProduct>().Serialize(product));
                }
            }

            // The drag places the layout at Z = 0, so its base is at Z = 0 too and the lift stays.
            if (JigglerUtils.Jigg(handles, new Point3D(reference.Position.X, reference.Position.Y, 0)) != JigglerUtils.JigglingResult.JigglingResultOk)
            {
                MagiComUtils.ErasePart(handles);
            }
        }

        /// <summary>
        /// The k-th distinct device product of the package gets the user code followed by k, as
        /// the plug-in numbers the products it adds.
        /// </summary>
        private string CreateDevice(DeviceInfo device, ImportInfo importInfo)
        {
            bool supply = device.Airside == eAirSide.SupplyAir;
            string className = supply ? "dSupplyType" : "dExtractType";
            BelviLixSystem system = supply ? importInfo.supplySystem : importInfo.extractSystem;

            string productKey, familyKey;
            QPDUtils.GetProductKeyAndFamilyIDFromQpdServerID(device.QpdServerID, out productKey, out familyKey);
            if (productKey == "ERROR" || familyKey == "ERROR")
            {
                throw new CustomException("The product of " + device.ProductCode + " is not found in the product database.");
            }

            string userCode;
            if (!m_UserCodes.TryGetValue(device.QpdServerID, out userCode))
            {
                userCode = importInfo.UserCode + (m_UserCodes.Count + 1);
                AddProductToProject(device, className, userCode, familyKey, productKey);
                m_UserCodes.Add(device.QpdServerID, userCode);
            }

            return MagiComPartsUtils.CreateAirTerminalDevice(className, userCode, familyKey, productKey,
                MagiComCommonUtils.GetTypeDefineByQPDClassName(className), system.ID,
                device.Position, device.Direction, device.Normal,
                (double)device.UserGivenReqAirFlow.GetValue(AirFlowUnits.l_s), 0, 0);
        }

        /// <summary>
        /// A size's server ID is its family's ID followed by ";" and the size's key.
        /// </summary>
        private void AddProductToProject(DeviceInfo device, string className, string userCode, string familyKey, string productKey)
        {
            ProductFamily family = new ProductFamily { ID = device.QpdServerID.Remove(device.QpdServerID.LastIndexOf(';')) };
            string folder = Path.Combine(Path.GetTempPath(), ApplicationTempFolder) + "\\";
            string fileName = Guid.NewGuid().ToString();
            Directory.CreateDirectory(folder);

            QdpServerProductExporter exporter = new QdpServerProductExporter(InstallationInfo.GetInstance().GetDatabaseFilePath() + "\\");
            if (!exporter.ExportProductFamily(family, folder, fileName))
            {
                throw new CustomException("The product family of " + device.ProductCode + " could not be exported.");
            }
            try
            {
                using (MemoryStream qpd = new MemoryStream(exporter.GetExportData(folder, fileName)))
                {
                    MagiComProjectUtils.AddDeviceToBelviLixProject(qpd, className, userCode, familyKey, productKey);
                }
            }
            finally
            {
                exporter.DeleteExport(folder, fileName);
            }
        }

        private string CreateCustomObject(QPDProduct product)
        {
            string handle = MagiComPartsUtils.CreateCustomObject(CustomObjectSystemID, product.Position, product.Direction, product.Normal,
                string.Empty, product.ProductCode, string.Empty);

            string parameters = product.GenerateQPDParams();
            MemoryStream qmodel = new QpdProductManager(ManufacturerID).GetQmodelAsStream(product.QpdServerID, parameters);
            MagiComPartsUtils.SetGeometryForCustomObject(handle, qmodel, parameters);
            return handle;
        }

        /// <summary>
        /// Writes the info text of a device, light or distribution box beside it, turned to read
        /// from below or left, and keeps its handle in InfoTextId. Returns false when the product
        /// has no text.
        /// </summary>
        private bool CreateInfoText(QPDProduct product)
        {
            string text;
            Point3D location;
            double textHeight = 50;
            DeviceInfo device = product as DeviceInfo;
            Light light = product as Light;
            DistributionBox box = product as DistributionBox;
            if (device != null)
            {
                text = device.GetInfoText();
                location = device.GetInfoTextLocation();
            }
            else if (light != null)
            {
                text = light.GetInfoText();
                location = light.GetInfoTextLocation();
            }
            else if (box != null)
            {
                text = box.GetInfoText();
                location = box.GetInfoTextLocation();
                textHeight = 100;
            }
            else
            {
                return false;
            }
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            Vector3D direction = product.Direction;
            double angle = Vector3D.AngleBetween(direction, new Vector3D(1, 0, 0));
            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && direction.Y < 0.01))
            {
                direction = new Vector3D(-direction.X, -direction.Y, direction.Z);
            }

            ObjectId id = AutoCADUtils.CreateMultilineText(text, location, new Vector3d(direction.X, direction.Y, direction.Z),
                34000, TextStyle, textHeight);
            product.InfoTextId = Convert.ToString(id.Handle.Value, 16);
            return true;
        }
    }
}
