/*
 * Bridges catalogue products fetched through QpdProductManager and the parts placed in the active
 * AutoCAD drawing. Export builds a custom part from a product's generated parameters. It then
 * either lets the user jig the new part into place or erases the part it replaces, adds an
 * optional multiline info text, and stores the serialized product as XData under the "ExpData"
 * key. Import, select and hole editing work the other way: they read that XData back from selected
 * parts, deserialize it, and refresh position, direction and normal from the part attributes. The
 * hole commands change a hood's build info, regenerate its geometry from the new parameters and
 * write the XData again, so XData and geometry stay in step. Errors during export are passed to
 * the injected IErrorHandler rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media.Media3D;

using log4net;

using Welvidor.GlobalEntities;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Geometry;
using System.IO;
using Brarania.BusinessLayerEntities;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Threading.Tasks;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using Light = Brarania.BusinessLayerEntities.Light;

namespace Welvidor.PluginService
{
    /// <summary>
    /// Instance state is fixed at construction, apart from one static counter that is shared by
    /// every instance and used only when devices are exported to a project.
    /// </summary>
    public class QpdService
    {
        /// <summary>
        /// Receives the exceptions caught during export, so the caller can report them instead of
        /// getting an exception.
        /// </summary>
        private IErrorHandler m_ErrorHandler;

        /// <summary>
        /// Passed to QpdProductManager when listing products and when downloading the DXF file;
        /// geometry regeneration uses a fixed manager name instead.
        /// </summary>
        private readonly string m_ManufacturerID;
        /// <summary>
        /// Registered application name under which the "ExpData" XData is written and read; export
        /// and import must use the same value or imported parts are skipped.
        /// </summary>
        private readonly string m_ApplicationName;
        /// <summary>
        /// Folder into which export downloads the DXF file before the part is created.
        /// </summary>
        private readonly string m_ApplicationTempFolder;

        private static object locker = new object();
        /// <summary>
        /// Static, so the count keeps growing across all instances and calls; it numbers the device
        /// names built in ExportQpdProductToBelviLix.
        /// </summary>
        private static int m_HowManyDevicesHasBeenImported = 0;
        private static ILog Log = LogManager.GetLogger(typeof(QpdService));

        public QpdService(IErrorHandler errorhandler, string pManufacturerID, string pApplicationName, string pAppTempFolder)
        {
            m_ManufacturerID = pManufacturerID;
            m_ApplicationName = pApplicationName;
            m_ErrorHandler = errorhandler;
            m_ApplicationTempFolder = pAppTempFolder;
        }

        /// <summary>
        /// Turns catalogue items into new T instances that carry only server ID, product code and
        /// an UNDEFINED class id, and optionally their parameter string. An empty input list gives
        /// an empty result.
        /// </summary>
        public List<T> GetAllOfType<T, U>(List<U> QpdProducts, bool drawPicture = false, bool getQPDParams = true)
            where T : IQpdProduct, new()
            where U : ProductItem
        {
            List<T> products = new List<T>();

            // One manager serves the whole loop; with getQPDParams true, it makes one parameter
            // request per product.
            QpdProductManager QpdProdMan = new QpdProductManager(m_ManufacturerID);

            foreach (ProductItem p in QpdProducts)
            {
                T item = new T();

                item.QpdServerID = p.ID;
                item.ProductCode = p.ProductCode;
                
                // The class id is stored as the enum name text, not as a number.
                item.QpdClassId = partClassId.UNDEFINED.ToString();

                if (getQPDParams)
                {
                    // Left unset when getQPDParams is false, so the caller must not rely on
                    // QpdParams in that case.
                    item.QpdParams = QpdProdMan.GetQpdParams(p.ID);
                }

                products.Add(item);
            } // foreach

            return products;
        }

        // Exports selected QPD product to Autocad.
        public void ExportQpdProductToAutocad<T, U>(T obj, ISerializer<U> Serializer, string OldDeviceHandle)
            where T : IQpdProduct
            where U : class, T
        {
            // Any exception is handed to m_ErrorHandler and ends the export. A
            // ReflectionTypeLoadException is expanded into its loader messages first.
            try
            {
                // Download qpd to temp folder.
                QpdProductManager QpdProdMan = new QpdProductManager(m_ManufacturerID);
                // The parameters generated from the product decide which DXF variant is downloaded
                // into the temp folder.
                QpdProdMan.GetDxfFile(obj.QpdServerID, m_ApplicationTempFolder, obj.GenerateQPDParams());

                int count = 0;

                string handle = string.Empty;

                // Luodaan osa QMODEL-tiedostosta...:
                if (count == 0)
                {
                    try
                    {
                        // Create custom object from 'cst_supported_eng_v409.qmd'
                        string cst_supported_eng = "1";
                        Point3D pos = new Point3D(0, 0, 0);
                        Vector3D dir = new Vector3D(1, 0, 0);
                        Vector3D nor = new Vector3D(0, 0, 1);

                        // A new hood faces +X by default. A left-handed hood turns to -Y and a
                        // right-handed one to +Y. If both checks were true, right-handed wins
                        // because it is applied second.
                        if (obj is Hood)
                        {
                            Hood hood = (obj as Hood);

                            if(hood.IsLeftHanded())
                            {
                                dir = new Vector3D(0, -1, 0);
                            }

                            if(hood.IsRightHanded())
                            {
                                dir = new Vector3D(0, 1, 0);
                            }
                        }

                        // When an existing part is being replaced, its placement overrides the
                        // defaults and the hood handedness, so the new part lands exactly where
                        // the old one was.
                        if (string.IsNullOrEmpty(OldDeviceHandle) == false)
                        {
                            pos = MagiComAttributeUtils.GetPartAttribute<Point3D>(OldDeviceHandle, "/part/position/wcs");
                            dir = MagiComAttributeUtils.GetPartAttribute<Vector3D>(OldDeviceHandle, "/part/direction/wcs");
                            nor = MagiComAttributeUtils.GetPartAttribute<Vector3D>(OldDeviceHandle, "/part/normal/wcs");
                        }

                        // The returned handle identifies the new part for every later step:
                        // geometry, jig, info text placement and XData.
                        handle = MagiComPartsUtils.CreateCustomObject(cst_supported_eng, pos, dir, nor, string.Empty, obj.ProductCode, string.Empty);

                        // Set geometry:
                        QpdProductManager qpd = new QpdProductManager("BelviLix plugin for Brarania");
                        // The same parameter string is used both to fetch the qmodel stream and to
                        // tag the geometry, so the two always match.
                        string parameters = obj.GenerateQPDParams();
                        MemoryStream qm = qpd.GetQmodelAsStream(obj.QpdServerID, parameters);
                        MagiComPartsUtils.SetGeometryForCustomObject(handle, qm, parameters);
                    }
                    catch (Exception e)
                    {
                        m_ErrorHandler.AddError(e);
                        return;
                    }
                }

                // ... ja korvataan vanha kappale uudella, jos kyseessä on modifioiminen eikä uuden luominen.
                if(string.IsNullOrEmpty(OldDeviceHandle)) 
                {
                    // A new part is jigged; if the user cancels, Move has already erased it, and
                    // returning here means no info text or XData is written.
                    if (!Move(handle))
                    {
                        return;
                    }
                }
                else
                {
                    // The old part and, when one is recorded, its info text are erased together.
                    // The info text handle comes from the old part's own XData, so that XData must
                    // deserialize to an object whose InfoTextId can be read.
                    AutocadHandles handles = new AutocadHandles();
                    handles.Add(OldDeviceHandle);                
                    string xdata = AutoCADUtils.GetXData(OldDeviceHandle, m_ApplicationName, "ExpData");

                    var oldDevice = Serializer.DeSerialize(xdata);
                    if(string.IsNullOrEmpty(oldDevice.InfoTextId) == false)
                    {
                        handles.Add(oldDevice.InfoTextId);
                    }
                    MagiComUtils.ErasePart(handles);
                }  

                /////////////////////////// INFOTEXT ////////////////////////////////
                var textStyle = "BraraniaTextStyle";

                // Each of the three info text blocks tests obj with its own cast. Each reads the
                // placement of the new part, flips the direction so the text does not read upside
                // down, creates the text and records its handle in InfoTextId before
                // serialization.
                var device = (obj as DeviceInfo);
                if (device != null)
                {
                    // Device info text is only added for supply or extract air devices that ask
                    // for additional text.
                    if(device.Airside == eAirSide.SupplyAir || device.Airside == eAirSide.Extract)
                    {
                        if(device.IsAdditionalText)
                        {
                            // Position and direction are taken from the placed part, not the
                            // pre-jig values, because the jig may have moved it.
                            device.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                            device.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");

                            var infoTextLocation = device.GetInfoTextLocation();

                            // check the text alignment to make it readable (not upside down)
                            var angle = Vector3D.AngleBetween(device.Direction, new Vector3D(1, 0, 0));
                            // The angle is in degrees between 0 and 180. For example, direction
                            // (-1,0,0) gives 180 and becomes (1,0,0). Direction (0,-1,0) gives 90
                            // with Y below 0.01 and becomes (0,1,0). Direction (0,1,0) stays as it
                            // is. Z is never negated.
                            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && device.Direction.Y < 0.01))
                            {
                                device.Direction = new Vector3D(device.Direction.X * -1, device.Direction.Y * -1, device.Direction.Z);
                            }

                            var infoText = device.GetInfoText();
                            ObjectId id = AutoCADUtils.CreateMultilineText(infoText,
                                                                      infoTextLocation,
                                                                      new Vector3d(device.Direction.X, device.Direction.Y, device.Direction.Z),
                                                                      34000,
                                                                      textStyle,
                                                                      50);

                            // The handle is stored as lowercase hex text, so a handle value of 255
                            // becomes "ff". This is the form later read back from InfoTextId when
                            // the part is replaced.
                            obj.InfoTextId = Convert.ToString(id.Handle.Value, 16);

                        }
                    }
                }

                // Same text placement as for devices, but with no air side condition.
                var light = (obj as Light);
                if (light != null)
                {
                    if (light.IsAdditionalText)
                    {
                        light.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                        light.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");

                        var infoTextLocation = light.GetInfoTextLocation();


                        // check the text alignment to make it readable (not upside down)
                        var angle = Vector3D.AngleBetween(light.Direction, new Vector3D(1, 0, 0));
                        if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && light.Direction.Y < 0.01))
                        {
                            light.Direction = new Vector3D(light.Direction.X * -1, light.Direction.Y * -1, light.Direction.Z);
                        }

                        var infoText = light.GetInfoText();
                        ObjectId id = AutoCADUtils.CreateMultilineText(infoText,
                                               infoTextLocation,
                                               new Vector3d(light.Direction.X, light.Direction.Y, light.Direction.Z),
                                               34000,
                                               textStyle,
                                               50);
                        
                        obj.InfoTextId = Convert.ToString(id.Handle.Value, 16);

                    }
                }

                var dBox = (obj as DistributionBox);
                if (dBox != null)
                {
                    if (dBox.IsAdditionalText)
                    {
                        dBox.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                        dBox.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");

                        var infoTextLocation = dBox.GetInfoTextLocation();

                        // check the text alignment to make it readable (not upside down)
                        var angle = Vector3D.AngleBetween(dBox.Direction, new Vector3D(1, 0, 0));
                        if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && dBox.Direction.Y < 0.01))
                        {
                            dBox.Direction = new Vector3D(dBox.Direction.X * -1, dBox.Direction.Y * -1, dBox.Direction.Z);
                        }

                        var infoText = dBox.GetInfoText();
                        // Differs from the other two info texts only in the last argument, which
                        // is 100 here instead of 50.
                        ObjectId id = AutoCADUtils.CreateMultilineText(infoText,
                                                infoTextLocation,
                                                new Vector3d(dBox.Direction.X, dBox.Direction.Y, dBox.Direction.Z),
                                                34000,
                                                textStyle,
                                                100);

                        obj.InfoTextId = Convert.ToString(id.Handle.Value, 16);
                    }
                }
                /////////////////////////////////////////////////////////////////////

                string expData = Serializer.Serialize((obj as U));
                // Written last, so the stored XData includes the InfoTextId set above; a later
                // replace export relies on it to erase the text.
                AutoCADUtils.SetXData(handle, m_ApplicationName, "ExpData", expData);

            }
            catch (ReflectionTypeLoadException ex)
            {
                // Collects each loader message and, for missing files, the fusion log, separated
                // by blank lines, into one exception for the error handler.
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    FileNotFoundException exFileNotFound = exSub as FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                string errorMessage = sb.ToString();
                m_ErrorHandler.AddError(new Exception(errorMessage));
            }
            catch (Exception e)
            {
                m_ErrorHandler.AddError(e);
            }
        }

        /// <summary>
        /// Lets the user drag the part from its current position. A result other than
        /// JigglingResultOk erases the part and returns false; the handle change is local to this
        /// method.
        /// </summary>
        private bool Move(string handle, double installationHeight = 0)
        {
            AutocadHandles handles = new AutocadHandles();
            handles.Add(handle);

            Point3D p = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
            JigglerUtils.JigglingResult res = JigglerUtils.Jigg(handles, p);

            if (res != JigglerUtils.JigglingResult.JigglingResultOk)
            {
                MagiComUtils.ErasePart(handles);
                handle = string.Empty;

                return false;
            }

            return true;
        }

        // Import selected Brarania qpd products from the model.
        public List<T> ImportQpdProductsFromAutocad<T>(ISerializer<T> Serializer, TaskScheduler backToMainThread)
            where T : IProductGeometry, IQpdProduct
        {
            List<T> products = new List<T>();

            AutoCADUtils.SelectObjectsRetVal retVal = AutoCADUtils.SelectObjectsRetVal.OK;
            // The retVal status from the selection is not checked. The loop below simply iterates
            // whatever handles were returned.
            AutocadHandles handles = AutoCADUtils.GetSelectionSet("Select Brarania objects to export", ref retVal, false);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The document is locked and a transaction opened only for reading. The transaction is
            // never committed.
            using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, false))
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (string handle in handles)
                    {
                        DBObject obj = tr.GetObject(AutoCADUtils.GetObjectId(handle), OpenMode.ForRead);

                        string XData = AutoCADUtils.GetXData(handle, m_ApplicationName, "ExpData");
                        Log.InfoFormat("QpdService::ImportQpdProductsFromAutocad(): GetXData for object '{0}' = '{1}'", obj.ObjectId, XData);


                        // Selected objects without "ExpData" XData under this application name are
                        // silently left out of the result.
                        if (!string.IsNullOrEmpty(XData))
                        {
                            T item = Serializer.DeSerialize(XData);

                            item.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                            item.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");
                            item.Normal = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/normal/wcs");

                            // For hoods, the qmodel parameters stored on the part geometry take
                            // priority over the deserialized QpdParams when they can be read and
                            // are not empty. A failed read keeps the deserialized value.
                            if (item is Hood)
                            {
                                string qmodelParams = string.Empty;
                                try
                                {
                                    qmodelParams = MagiComAttributeUtils.GetPartAttribute<string>(handle, "/part/geometry/source[3]/qmodel/params");
                                }
                                catch (Exception)
                                {
                                    // Empty because the hood can still store the user params and geometry params.
                                }

                                if (!string.IsNullOrEmpty(qmodelParams))
                                {
                                    item.QpdParams = qmodelParams;
                                }
                                
                            }

                            products.Add(item);
                        } // if -> XData
                    } // foreach -> handles
                } // using -> transaction
            } // using -> document lock

            return products;
        }

        // Import all selected Brarania qpd products.
        public List<T> SelectQpdProductFromAutocad<T>(ISerializer<T> Serializer, TaskScheduler backToMainThread)
            where T : IProductGeometry, IQpdProduct
        {
            // Same as ImportQpdProductsFromAutocad except that no hood parameters are read. Each
            // item also gets its handle, so the caller can later replace that part.
            List<T> products = new List<T>();

            var retVal = AutoCADUtils.SelectObjectsRetVal.OK;
            AutocadHandles handles = AutoCADUtils.GetSelectionSet("Select Brarania object for editing", ref retVal, false);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, false))
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (string handle in handles)
                    {
                        DBObject obj = tr.GetObject(AutoCADUtils.GetObjectId(handle), OpenMode.ForRead);

                        string XData = AutoCADUtils.GetXData(handle, m_ApplicationName, "ExpData");
                        Log.InfoFormat("QpdService::SelectQpdProductFromAutocad(): GetXData for object '{0}' = '{1}'", obj.ObjectId, XData);


                        if (!string.IsNullOrEmpty(XData))
                        {
                            T item = Serializer.DeSerialize(XData);

                            item.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                            item.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");
                            item.Normal = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/normal/wcs");
                            item.Handle = handle;
                            products.Add(item);
                        } // if -> XData
                    } // foreach -> handles
                } // using -> transaction
            } // using -> document lock

            return products;
        }

        /// <summary>
        /// Clears all four hole slots on the selected hoods and regenerates their geometry and
        /// XData. Returns -1 with a message box when no hood could be deserialized, otherwise 0.
        /// </summary>
        public int RemoveHoles(ISerializer<Hood> Serializer, TaskScheduler backToMainThread)
        {
            Hood hood = null;

            var retVal = AutoCADUtils.SelectObjectsRetVal.OK;
            AutocadHandles handles = AutoCADUtils.GetSelectionSet("\nSelect Brarania hood where all holes will be removed", ref retVal, true);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, false))
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (string handle in handles)
                    {
                        // Opened for write although the changes below go through the part and
                        // XData helpers using the handle.
                        var obj = tr.GetObject(AutoCADUtils.GetObjectId(handle), OpenMode.ForWrite);
                        string XData = AutoCADUtils.GetXData(handle, m_ApplicationName, "ExpData");

                        if (!string.IsNullOrEmpty(XData))
                        {
                            hood = Serializer.DeSerialize(XData);

                            if (hood != null)
                            {
                                hood.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                                hood.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");
                                hood.Normal = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/normal/wcs");
                                hood.Handle = handle;

                                // A fresh Hole in every slot is what "no hole" means here;
                                // GenerateQPDParams then produces parameters without holes.
                                hood.hoodBuildInfo.Hole1 = new Hole();
                                hood.hoodBuildInfo.Hole2 = new Hole();
                                hood.hoodBuildInfo.Hole3 = new Hole();
                                hood.hoodBuildInfo.Hole4 = new Hole();

                                QpdProductManager qpd = new QpdProductManager("BelviLix plugin for Brarania");
                                string parameters = hood.GenerateQPDParams();
                                MemoryStream qm = qpd.GetQmodelAsStream(hood.QpdServerID, parameters);
                                MagiComPartsUtils.SetGeometryForCustomObject(hood.Handle, qm, parameters);

                                string expData = Serializer.Serialize(hood);
                                AutoCADUtils.SetXData(hood.Handle, m_ApplicationName, "ExpData", expData);

                                // Commits inside the loop once per hood that was processed.
                                tr.Commit();
                            }
                        } // if -> XData
                    } // foreach -> handles
                } // using -> transaction
            } // using -> document lock

            // hood holds the last deserialized hood, so it is null only when nothing selected
            // carried usable XData.
            if (hood == null)
            {
                MessageBox.Show("Brarania hood is not found. Operation is cancelled.");

                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Picks a hood from the selection, then runs the interactive hole loop on it. Returns -1
        /// when no hood is found or when the hood is a type for which holes are refused, and 0
        /// otherwise.
        /// </summary>
        public int CreateHole(ISerializer<Hood> Serializer, TaskScheduler backToMainThread)
        {
            Hood hood = null;

            var retVal = AutoCADUtils.SelectObjectsRetVal.OK;
            AutocadHandles handles = AutoCADUtils.GetSelectionSet("\nSelect Brarania hood where holes will be added", ref retVal, true);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, false))
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    foreach (string handle in handles)
                    {
                        DBObject obj = tr.GetObject(AutoCADUtils.GetObjectId(handle), OpenMode.ForRead);

                        string XData = AutoCADUtils.GetXData(handle, m_ApplicationName, "ExpData");

                        if (!string.IsNullOrEmpty(XData))
                        {
                            var tmpHood = Serializer.DeSerialize(XData);

                            if (tmpHood != null)
                            {
                                // The comparison ignores case through ToUpper, so "ak" and "Akt"
                                // are refused too. Returning here also disposes the lock and the
                                // transaction.
                                if (tmpHood.ProductCode.ToUpper().Equals("AK") || tmpHood.ProductCode.ToUpper().Equals("AKT"))
                                {
                                    MessageBox.Show("Creating holes for AK or AKT hoods are not allowed.");

                                    return -1;
                                }
                                tmpHood.Position = MagiComAttributeUtils.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                                tmpHood.Direction = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/direction/wcs");
                                tmpHood.Normal = MagiComAttributeUtils.GetPartAttribute<Vector3D>(handle, "/part/normal/wcs");
                                tmpHood.Handle = handle;
                                // With several hoods selected, the last valid one wins and only
                                // that one gets holes.
                                hood = tmpHood;
                            }
                        } // if -> XData
                    } // foreach -> handles
                } // using -> transaction
            } // using -> document lock
            
            if (hood == null)
            {
                MessageBox.Show("Brarania hood is not found. Operation is cancelled.");

                return -1;
            }
            
            // Runs after the document lock is released; AddHolesToHood opens its own transactions.
            AddHolesToHood(hood, Serializer);
            return 0;
        }

        /// <summary>
        /// Prompts for up to four holes in a row, one transaction each. After every prompt, the
        /// geometry and XData are regenerated from the hood's current build info, even when the
        /// prompt added nothing.
        /// </summary>
        private void AddHolesToHood(Hood hood, ISerializer<Hood> Serializer)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acDB = acDoc.Database;

            // Shape codes: 1 means a circle was added last, 2 a rectangle, and 0 stops the loop
            // (cancel, or the fourth slot is already valid). The next prompt offers the same shape
            // as the last one.
            var lastHoleShape = 1;
            for (int i = 0; i < 4 && lastHoleShape > 0; i++)
            {
                using (Transaction tr = acDB.TransactionManager.StartTransaction())
                {
                    BlockTable blocktbl = tr.GetObject(acDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                    var modelPsId = blocktbl[BlockTableRecord.ModelSpace];
                    BlockTableRecord btr = tr.GetObject(modelPsId, OpenMode.ForWrite) as BlockTableRecord;

                    if (lastHoleShape == 1)
                    {
                        lastHoleShape = CreateHoleCircle(hood, acDoc);
                    }
                    else
                    {
                        lastHoleShape = CreateHoleRectangle(hood, acDoc);
                    }

                    // Rebuilding the geometry from GenerateQPDParams makes the hole just added by
                    // AddHole visible on the part.
                    QpdProductManager qpd = new QpdProductManager("BelviLix plugin for Brarania");
                    string parameters = hood.GenerateQPDParams();
                    MemoryStream qm = qpd.GetQmodelAsStream(hood.QpdServerID, parameters);
                    MagiComPartsUtils.SetGeometryForCustomObject(hood.Handle, qm, parameters);

                    string expData = Serializer.Serialize(hood);
                    AutoCADUtils.SetXData(hood.Handle, m_ApplicationName, "ExpData", expData);

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Read again on every access from the active document's editor, so it reflects the UCS at
        /// the moment of use.
        /// </summary>
        private Matrix3d UCS
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            }
        }

        /// <summary>
        /// Asks for two opposite corners and adds a rectangular hole given in the hood's local
        /// frame. Returns 2 on success, 0 on cancel or when the fourth slot is already valid, or
        /// whatever CreateHoleCircle returns if the user switches shape.
        /// </summary>
        private int CreateHoleRectangle(Hood hood, Document acDoc)
        {
            if (hood.hoodBuildInfo.Hole4.IsValid())
            {
                return 0;
            }

            Point3d pos = new Point3d(hood.Position.X, hood.Position.Y, hood.Position.Z);
            Vector3d dir = new Vector3d(hood.Direction.X, hood.Direction.Y, hood.Direction.Z);

            // Maps the UCS frame onto the world axes, which converts the hood's world position
            // into UCS coordinates; prompt base points are given in UCS.
            Matrix3d matrixMoveToAlign = Matrix3d.AlignCoordinateSystem(UCS.CoordinateSystem3d.Origin,
                                                                                                UCS.CoordinateSystem3d.Xaxis,
                                                                                                UCS.CoordinateSystem3d.Yaxis,
                                                                                                UCS.CoordinateSystem3d.Zaxis,
                                                                        Point3d.Origin,
                                                                        Vector3d.XAxis,
                                                                        Vector3d.YAxis,
                                                                        Vector3d.ZAxis);

            var hoodPosWCS = pos.TransformBy(matrixMoveToAlign);

            PromptPointOptions options_ph = new PromptPointOptions("\nSelect the first corner for rectangle hole or change to circle hole");
            options_ph.Keywords.Add("Circle");
            // A hidden keyword. It, like any keyword other than "Circle", falls through to the
            // status check below and ends with 0.
            options_ph.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            options_ph.BasePoint = hoodPosWCS;
            options_ph.UseBasePoint = true;

            PromptPointResult prompt_p1 = acDoc.Editor.GetPoint(options_ph);

            // Switching shape hands over to CreateHoleCircle, whose result code is returned as
            // this one.
            if (prompt_p1.Status == PromptStatus.Keyword)
            {
                string result = prompt_p1.StringResult;

                if (result == "Circle")
                {
                    return CreateHoleCircle(hood, acDoc);
                }
            }

            // Points come back from the editor in UCS coordinates; they are converted below.
            if (prompt_p1.Status != PromptStatus.OK)
            {
                return 0;
            }
            
            PromptPointOptions options_p2 = new PromptPointOptions("\nSelect the opposite corner for rectangle hole");
            options_p2.BasePoint = prompt_p1.Value;
            options_p2.UseBasePoint = true;

            PromptPointResult prompt_p2 = acDoc.Editor.GetPoint(options_p2);

            if (prompt_p2.Status != PromptStatus.OK)
            {
                return 0;
            }

            // The reverse of the first mapping: it moves points from UCS into world coordinates.
            Matrix3d matrixAlignCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                                                                                                Vector3d.XAxis,
                                                                                                Vector3d.YAxis,
                                                                                                Vector3d.ZAxis,
                                                                        UCS.CoordinateSystem3d.Origin,
                                                                        UCS.CoordinateSystem3d.Xaxis,
                                                                        UCS.CoordinateSystem3d.Yaxis,
                                                                        UCS.CoordinateSystem3d.Zaxis);

            var p1WCS = prompt_p1.Value.TransformBy(matrixAlignCS);
            var p2WCS = prompt_p2.Value.TransformBy(matrixAlignCS);

            // This vector is the local Y axis: dir × Z for T-shaped hoods, its negation otherwise.
            // For dir (1,0,0), dir × Z is (0,-1,0), so a non-T hood uses (0,1,0).
            Vector3d ZAxis = hood.IsTShaped() ? dir.CrossProduct(Vector3d.ZAxis) : dir.CrossProduct(Vector3d.ZAxis).Negate();

            // Maps the hood frame (origin at the hood position, X along dir or -dir for
            // right-handed hoods) onto the world axes, so the transformed points are hood-local
            // coordinates.
            Matrix3d alignForFlip = Matrix3d.AlignCoordinateSystem(pos,
                                                              hood.IsRightHanded() ? dir.Negate() : dir,
                                                              ZAxis,
                                                              Vector3d.ZAxis,
                                                                        Point3d.Origin,
                                                                        Vector3d.XAxis,
                                                                        Vector3d.YAxis,
                                                                        Vector3d.ZAxis);

            var p1FlippedWCS = p1WCS.TransformBy(alignForFlip);
            var p2FlippedWCS = p2WCS.TransformBy(alignForFlip);

            // Size is the absolute extent and position is the midpoint. For corners (100.7,20) and
            // (300.2,80), length 199.5 and width 60, centre (200.45,50), which truncate to 199,
            // 60, 200 and 50.
            var length = Math.Abs(p1FlippedWCS.X - p2FlippedWCS.X);
            var width = Math.Abs(p1FlippedWCS.Y - p2FlippedWCS.Y);

            var x = p1FlippedWCS.X - (p1FlippedWCS.X - p2FlippedWCS.X) / 2;
            var y = p1FlippedWCS.Y - (p1FlippedWCS.Y - p2FlippedWCS.Y) / 2;

            // Truncation goes toward zero, so -12.9 becomes -12 rather than -13.
            length = Math.Truncate(length);
            width = Math.Truncate(width);
            x = Math.Truncate(x);
            y = Math.Truncate(y);

            var hole = new Hole() { PosX = x, PosY = y, Length = length, Width = width };
            hood.hoodBuildInfo.AddHole(hole);

            return 2;
        }

        /// <summary>
        /// Asks for a centre point and a radius and adds a circular hole in the hood's local frame.
        /// Returns 1 on success, 0 on cancel or when the fourth slot is already valid, or the
        /// rectangle result if the user switches shape.
        /// </summary>
        private int CreateHoleCircle(Hood hood, Document acDoc)
        {
            if (hood.hoodBuildInfo.Hole4.IsValid())
            {
                return 0;
            }
            Point3d pos = new Point3d(hood.Position.X, hood.Position.Y, hood.Position.Z);

            Matrix3d matrixMoveToAlign = Matrix3d.AlignCoordinateSystem(UCS.CoordinateSystem3d.Origin,
                                                                                                UCS.CoordinateSystem3d.Xaxis,
                                                                                                UCS.CoordinateSystem3d.Yaxis,
                                                                                                UCS.CoordinateSystem3d.Zaxis,
                                                                        Point3d.Origin,
                                                                        Vector3d.XAxis,
                                                                        Vector3d.YAxis,
                                                                        Vector3d.ZAxis);

            var hoodPosWCS = pos.TransformBy(matrixMoveToAlign);
            
            PromptPointOptions options = new PromptPointOptions("\nSelect center point for circle hole or change to rectangle hole");
            options.Keywords.Add("Rectangle");
            // A hidden keyword. It, like any keyword other than "Rectangle", ends at the final
            // return 0.
            options.Keywords.Add("\r", string.Empty, string.Empty, false, true);
            options.BasePoint = hoodPosWCS;
            options.UseBasePoint = true;

            PromptPointResult prompt = acDoc.Editor.GetPoint(options);

            if (prompt.Status == PromptStatus.Keyword)
            {
                string result = prompt.StringResult;

                if (result == "Rectangle")
                {
                    return CreateHoleRectangle(hood, acDoc);
                }
            }
            else if (prompt.Status == PromptStatus.OK)
            {
                PromptDistanceOptions distance_options = new PromptDistanceOptions("\nGive radius for circle hole");
                distance_options.BasePoint = prompt.Value;
                distance_options.UseBasePoint = true;

                // The distance is measured from the picked centre, so the user can drag the
                // radius.
                PromptDoubleResult prompt_dist_result = acDoc.Editor.GetDistance(distance_options);

                if (prompt_dist_result.Status == PromptStatus.OK)
                {
                    Vector3d hoodDir = new Vector3d(hood.Direction.X, hood.Direction.Y, hood.Direction.Z);

                    Matrix3d matrixAlignCS = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                                                        Vector3d.XAxis,
                                                        Vector3d.YAxis,
                                                        Vector3d.ZAxis,
                                                        UCS.CoordinateSystem3d.Origin,
                                                        UCS.CoordinateSystem3d.Xaxis,
                                                        UCS.CoordinateSystem3d.Yaxis,
                                                        UCS.CoordinateSystem3d.Zaxis);

                    var p1WCS = prompt.Value.TransformBy(matrixAlignCS);

                    // Builds the same hood-local frame as CreateHoleRectangle, so both hole shapes
                    // share one coordinate system.
                    Vector3d ZAxis = hood.IsTShaped() ? hoodDir.CrossProduct(Vector3d.ZAxis) : hoodDir.CrossProduct(Vector3d.ZAxis).Negate();

                    Matrix3d alignForFlip = Matrix3d.AlignCoordinateSystem(pos,
                                                                      hood.IsRightHanded() ? hoodDir.Negate() : hoodDir,
                                                                      ZAxis,
                                                                      Vector3d.ZAxis,
                                                                        Point3d.Origin,
                                                                        Vector3d.XAxis,
                                                                        Vector3d.YAxis,
                                                                        Vector3d.ZAxis);

                    var pFlippedWCS = p1WCS.TransformBy(alignForFlip);


                    double posX = pFlippedWCS.X;
                    double posY = pFlippedWCS.Y;
                    // The radius is doubled before truncation, so a radius of 37.6 becomes a
                    // diameter of 75.2 and then 75.
                    double diameter = prompt_dist_result.Value * 2;

                    posX = Math.Truncate(posX);
                    posY = Math.Truncate(posY);
                    diameter = Math.Truncate(diameter);

                    hood.hoodBuildInfo.AddHole(new Hole() { PosX = posX, PosY = posY, Diameter = diameter });


                    return 1;
                }
            }

            // Reached on cancel, on a failed radius prompt, or on any keyword other than
            // "Rectangle".
            return 0;
        }

        /// <summary>
        /// Creates ACAD block from DXF file and insert it on model space.
        /// Take care of transaction!
        /// </summary>
        /// <param name="dxfFileName">Complete path and filename of DXF file</param>
        /// <param name="applicationName">Name of registered Application to store data.</param>
        /// <param name="blockName">Name of block that is created to AutoCAD</param>
        /// <returns>ACAD block handle of initial placed block or empty string if fails</returns>
        protected string CreateACADBlockFromDXF(string applicationName, string dxfFileName, ref string blockName)
        {
            // Takes the block name from the DXF file name, inserts the DXF as a block and commits
            // only if a handle came back. On failure the caller's blockName keeps its previous
            // value.
            string blockRef = string.Empty;

            Autodesk.AutoCAD.ApplicationServices.Document acdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (DocumentLock acLckDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction acTr = acdoc.TransactionManager.StartTransaction())
                {
                    // The file name without its extension becomes the block name, and
                    // RepairSymbolName replaces any characters not allowed in symbol names. For
                    // example, a path ending in "Hood 1.dxf" gives "Hood 1".
                    string blkName = SymbolUtilityServices.GetSymbolNameFromPathName(dxfFileName, "dxf");
                    blkName = SymbolUtilityServices.RepairSymbolName(blkName, false);
                    
                    blockRef = InsertDxfBlock(dxfFileName, blkName);

                    if (blockRef != string.Empty)
                    {
                        acTr.Commit();
                        blockName = blkName;
                    }
                    else
                    {
                        blkName = string.Empty;
                        acTr.Abort();
                    }
                } // using -> transaction	
            } // using -> document lock

            return blockRef;
        }

        /// <summary>
        /// False for null, an empty string, "0" or a single space, and true for anything else,
        /// including other whitespace.
        /// </summary>
        private bool IsRealAcadHandle(string block_handle)
        {
            if (string.IsNullOrEmpty(block_handle) == false
           && block_handle != "0"
           && block_handle != " ")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts DXF file in model space
        /// </summary>
        /// <param name="DxfFileName">Full path and filename</param>
        /// <param name="BlockName">Name of block created</param>
        /// <returns>Empty string if insert failed otherwise handle to newly created block instance</returns>
        private string InsertDxfBlock(string DxfFileName, string BlockName)
        {
            // Save the current UCS
            Matrix3d currUCS = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

            // Saves the current UCS and restores it after the insert, whatever the insert outcome.
            // A missing file returns empty before anything is touched.
            string blockRef = string.Empty;

            // First check if file even exists. If user quits "Create block from DXF dialog" we should return empty string.
            if (File.Exists(DxfFileName) == false)
            {
                return string.Empty;
            }

			try
            {
                Database acDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // The DXF is read into a separate in-memory database, and its DxfIn log goes to
                // the temp folder.
                using (var newDb = new Database(false, false))
                {
                    //Open dxf file to database newDb
                     newDb.DxfIn(DxfFileName, System.IO.Path.GetTempPath() + "\\InsertDxfBlock.log");

					// Database.Insert copies the whole DXF database into the active drawing as a
					// block definition named BlockName. The handle returned below is that of the
					// id Insert gives back.
					ObjectId newId = acDb.Insert(BlockName, newDb, true);

                    // Check if the transaction has a real Handle on it and let the calling sub know that with a true or false value
                    if (newId.IsNull == false && newId.IsValid == true)
                    {
                        blockRef = newId.Handle.ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception leaves blockRef empty, which the caller treats as failure.
                new CustomException(ex.Message);
            }
            
            // Reset the UCS you were on
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = currUCS;

            return blockRef;
        }

        /// <summary>
        /// Returns the handle text of the block table record named BlockName, or an empty string
        /// when the name is absent or the lookup throws.
        /// </summary>
        private string FindBlockByName(string BlockName)
        {
            string results = string.Empty;

			Database acDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

			// Lock the new document
			using (DocumentLock acLckDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				// Start a transaction
				using (Transaction acTr = acDb.TransactionManager.StartTransaction())
				{
					// Open the block table.
					BlockTable acBlkTbl;

					try
					{
						// Erased objects are not opened, and opening is forced even on locked
						// layers.
						acBlkTbl = acTr.GetObject(acDb.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;

						// Check to see if the block exists.
						if (acBlkTbl != null &&
							acBlkTbl.Has(BlockName))
						{
							// It exists, so open as a block table record.
							BlockTableRecord acBlkTblRec;

							acBlkTblRec = acTr.GetObject(acBlkTbl[BlockName], OpenMode.ForRead, false, true) as BlockTableRecord;
							if (acBlkTblRec != null)
							{
								// The transaction is aborted in the finally block, so this read
								// never commits anything.
								results = acBlkTblRec.Handle.ToString();

							}

						}
					}
					catch (System.Exception ex)
					{
                        new CustomException(ex.Message);
					}
					finally
					{
						// Abandon this transaction now it has been used.
						// We don't want to accidentally commit anything.
						acTr.Abort();
					}

				}

			}// using (acLckDoc)

			return results;
        }



    	/// <summary>
    	/// Increments the shared counter and, when the server ID resolves to a family and filter
    	/// column, adds the device to the given project under the name "AcDev" plus the counter.
    	/// </summary>
    	public void ExportQpdProductToBelviLix<T>(T obj, string product_database)
            where T : IQpdProduct
    	{
    		// The counter increments before the lookup, so a failed lookup still uses a number.
    		// For example, if the second call fails, the next device added is named "AcDev3".
    		m_HowManyDevicesHasBeenImported++; 
	    	
    		string filterColumn = string.Empty, FamilyID = string.Empty;

            QPDUtils.GetProductKeyAndFamilyIDFromQpdServerID(obj.QpdServerID, out filterColumn, out FamilyID);

			// "ERROR" in either out value marks a failed lookup, and then nothing is added to the
			// project.
			if(FamilyID != "ERROR" && filterColumn != "ERROR")
			{
               MagiComProjectUtils.AddDeviceToBelviLixProject(product_database,obj.QpdClassId,"AcDev"+m_HowManyDevicesHasBeenImported.ToString(), FamilyID, filterColumn);
			}

    	}

	}
}
