/*
 * Copies records within and between Qbase databases, each opened from a DDQ definition file plus a
 * data file. Each public operation opens the shared qbase handle, reads and writes through record
 * fetches that set the current record, and then closes it. On an exception, the open handles are
 * closed and the exception is rethrown. CopyExtractDeviceTechnicalData overwrites one record's
 * DpCurves and DpLwPoints attributes with another record's. AddExhaustSpigotToTempDB builds or
 * extends a separate database with a new variant, its family record and the family's model-file
 * records. Many calls depend on which record the previous fetch left current.
 */
using Qbase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welvidor.PluginService.QpdServer
{
    public class QbaseHandler
    {
        /// <summary>
        /// Lookup key for both variant records and family records by ID.
        /// </summary>
        private const uint ProdFamilyIDKey = 4474177u;
        /// <summary>
        /// Lookup key for model records by file name, as stored in the VRF and kit attributes.
        /// </summary>
        private const uint QModFileNameKey = 4476241u;

        private const short DescriptionAttribute = 1507;
        private const short KitFileNameAttribute = 1525;
        private const short VRFFileNameAttribute = 1549;
        private const short ProductsInFamilyAttribute = 1604;
        private const short DevDimDataAttribute = 1650;
        private const short DpCurvesAttribute = 1652;
        private const short DpLwPointsAttribute = 1653;

        protected string QbaseFilePath { get; set; }
        protected string DdqFilePath { get; set; }

        /// <summary>
        /// A single handle shared by all methods, which rely on the record its latest fetch left
        /// current.
        /// </summary>
        protected CQbaseFile qbase = new CQbaseFile();

        public QbaseHandler(string ddqFilePath, string qbaseFilePath)
        {
            QbaseFilePath = qbaseFilePath;
            DdqFilePath = ddqFilePath;
        }

        /// <summary>
        /// Fetches the record with ID on the given handle and reads the attribute as an array of
        /// type, or returns null when no record matches. The fetched record stays current, so later
        /// set calls on that handle write to it.
        /// </summary>
        public object[] GetStructureArrayAttribute(CQbaseFile qbase, short attributeID, string ID, Type type)
        {
            if (qbase.fetchEqualRec(ProdFamilyIDKey, ID))
                return (object[])qbase.getStructArray(attributeID, type);
            else
            {
                return null;
            }
        }

        public object GetStructureAttribute(CQbaseFile qbase, short attributeID, string ID, Type type)
        {
            if (qbase.fetchEqualRec(ProdFamilyIDKey, ID))
                return qbase.getStruct(attributeID, type);
            else
            {
                return null;
            }
        }

        public void CopyExtractDeviceTechnicalData(string IDCopyFrom, string IDCopyTo)
        {
            try
            {

                // If opening fails, nothing is copied and no error is raised.
                if(qbase.openDatabase(DdqFilePath, QbaseFilePath, false))
                {
                    // Both arrays are read before the target is fetched, because each read moves
                    // the current record.
                    object [] dpCurvesArray = GetStructureArrayAttribute(qbase, DpCurvesAttribute, IDCopyFrom, typeof(Magiqpd.CaDpCurves));
                    object[] dpPointsArray = GetStructureArrayAttribute(qbase, DpLwPointsAttribute, IDCopyFrom, typeof(Magiqpd.CQvDpLwPoints));

                    // The copy runs only when the source has a curves array; the points array is
                    // written exactly as it was fetched.
                    if (dpCurvesArray != null)
                    {
                        //Set Curves
                        if (qbase.fetchEqualRec(ProdFamilyIDKey, IDCopyTo))
                        {
                            qbase.setStructArray(DpCurvesAttribute, dpCurvesArray);
                            qbase.setStructArray(DpLwPointsAttribute, dpPointsArray);
                            qbase.saveRec();
                        }
                    }
                    qbase.closeDatabase();
                }

            }
            catch (System.Exception)
            {
                qbase.closeDatabase();
                throw;
            }

        }

        /// <summary>
        /// Nothing is written unless CopyFromRecordID exists in the main database. The temp
        /// database is created when its file is absent; otherwise it is opened and extended.
        /// </summary>
        public void AddExhaustSpigotToTempDB(string tempDBPath, string exhaustSpigotDataRecID, string CopyFromFamilyID, string CopyFromRecordID, string CopyToRecordID)
        {
            CQbaseFile newDB = new CQbaseFile();
            try
            {

                if (qbase.openDatabase(DdqFilePath, QbaseFilePath, false))
                {
                    // This leaves the source variant current, which CopyVariant snapshots through
                    // copyRecTo.
                    bool bFound = qbase.fetchEqualRec(ProdFamilyIDKey, CopyFromRecordID);

                    if (bFound)
                    {
                        bool create = true;
                        if (File.Exists(tempDBPath))
                            create = false;
                            
                        newDB.openDatabase(DdqFilePath, tempDBPath, create);

                        CQbRecord copyToRecord = CopyVariant(CopyFromRecordID, CopyToRecordID, exhaustSpigotDataRecID, newDB);

                        List<string> productsInFamily = new List<string>();

                        //Copy Family (also into a temp database made for another family)
                        if (create || !newDB.fetchEqualRec(ProdFamilyIDKey, CopyFromFamilyID))
                        {
                            // In this branch productsInFamily stays empty, so the copied family's
                            // product list is replaced by CopyToRecordID alone.
                            CopyFamily(CopyFromFamilyID, ref bFound, newDB, ref copyToRecord);
                        }
                        else
                        {
                            bFound = newDB.fetchEqualRec(ProdFamilyIDKey, CopyFromFamilyID);

                            string[] oldProducts = null;
                            // For an existing list ["P1","P2"] and a new "P3", the saved list
                            // becomes ["P1","P2","P3"]. An ID already in the list is not filtered
                            // out.
                            newDB.getStrArray(ProductsInFamilyAttribute, ref oldProducts);

                            for (int i = 0; i < oldProducts.Length; i++)
                                productsInFamily.Add(oldProducts[i]);

                        }

                        productsInFamily.Add(CopyToRecordID);
                        newDB.setStrArray(ProductsInFamilyAttribute, productsInFamily.ToArray());
                        newDB.saveRec();

                        //Copy Model
                        CopyQModel(ref bFound, newDB, ref copyToRecord);

                        newDB.closeDatabase();
                    }
                    qbase.closeDatabase();
                }

            }
            catch (System.Exception)
            {
                newDB.closeDatabase();
                qbase.closeDatabase();
                throw;
            }
        }

        /// <summary>
        /// Both file names are read first, because the following fetches move qbase's current
        /// record. Each model record that is found is copied with its attachment, and a missing
        /// name skips only that copy. bFound ends up holding the result of the kit lookup.
        /// </summary>
        private void CopyQModel(ref bool bFound, CQbaseFile newDB, ref CQbRecord copyToRecord)
        {
            string VRFFileName = "";
            string KitFileName = "";

            qbase.getStr(VRFFileNameAttribute, ref VRFFileName);
            qbase.getStr(KitFileNameAttribute, ref KitFileName);

            bFound = qbase.fetchEqualRec(QModFileNameKey, VRFFileName);

            if (bFound)
            {
                // copyToRecord is reused as a transfer buffer between the two handles.
                qbase.copyRecTo(ref copyToRecord);

                if (newDB.createRec(QModFileNameKey, VRFFileName))
                {
                    newDB.copyRecFrom(copyToRecord);
                    MemoryStream attachment = null;
                    qbase.getAttachment(ref attachment);
                    newDB.setAttachment(attachment);
                    newDB.saveRec();
                }

            }

            bFound = qbase.fetchEqualRec(QModFileNameKey, KitFileName);

            if (bFound)
            {
                qbase.copyRecTo(ref copyToRecord);
                if (newDB.createRec(QModFileNameKey, KitFileName))
                {
                    newDB.copyRecFrom(copyToRecord);
                    MemoryStream attachment = null;
                    qbase.getAttachment(ref attachment);
                    newDB.setAttachment(attachment);
                    newDB.saveRec();
                }
            }
        }

        /// <summary>
        /// Copies the whole family record into newDB and leaves it current there, unsaved. The
        /// caller's saveRec stores it after the product list is set.
        /// </summary>
        private void CopyFamily(string CopyFromFamilyID, ref bool bFound, CQbaseFile newDB, ref CQbRecord copyToRecord)
        {
            bFound = qbase.fetchEqualRec(ProdFamilyIDKey, CopyFromFamilyID);
            qbase.copyRecTo(ref copyToRecord);
            newDB.createRec(ProdFamilyIDKey, CopyFromFamilyID);
            newDB.copyRecFrom(copyToRecord);
        }

        /// <summary>
        /// Snapshots qbase's current record, the source variant, into copyToRecord, which is
        /// returned for reuse as a buffer. The new record does not get that snapshot. It gets
        /// CopyFromRecordID's description and dimension data, plus the curve and point arrays of
        /// exhaustSpigotDataRecID.
        /// </summary>
        private CQbRecord CopyVariant(String CopyFromRecordID, String CopyToRecordID, string exhaustSpigotDataRecID, CQbaseFile newDB)
        {
            CQbRecord copyToRecord = null;
            qbase.copyRecTo(ref copyToRecord);

            if (newDB.createRec(ProdFamilyIDKey, CopyToRecordID))
            {
                string pDescription = String.Empty;

                // All reads finish before any writes because each one refetches on qbase, while
                // newDB's current record stays the one just created.
                object[] dpCurvesArray = GetStructureArrayAttribute(qbase, DpCurvesAttribute, exhaustSpigotDataRecID, typeof(Magiqpd.CaDpCurves));
                object[] dpPointsArray = GetStructureArrayAttribute(qbase, DpLwPointsAttribute, exhaustSpigotDataRecID, typeof(Magiqpd.CQvDpLwPoints));
                object airDeviceData = GetStructureAttribute(qbase, DevDimDataAttribute, CopyFromRecordID, typeof(Magiqpd.CAirDeviceDimData));

                if (qbase.fetchEqualRec(ProdFamilyIDKey, CopyFromRecordID))
                {

                    qbase.getStr(DescriptionAttribute, ref pDescription);
                    newDB.setStr(DescriptionAttribute, pDescription);
                }

                newDB.setStructArray(DpCurvesAttribute, dpCurvesArray);
                newDB.setStructArray(DpLwPointsAttribute, dpPointsArray);
                newDB.setStruct(DevDimDataAttribute, airDeviceData);
                newDB.saveRec();

            }

            return copyToRecord;
        }

        /// <summary>
        /// Returns false on any exception from File.Delete. A missing file in an existing directory
        /// raises no error there, so that case returns true.
        /// </summary>
        public static bool DeleteDatabase(String databaseFilePath)
        {
            try
            {
                File.Delete(databaseFilePath);
            }
            catch (System.Exception)
            {
                return false;
            }
           

            return true;
        }

    }
}
