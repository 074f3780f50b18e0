/*
 * Static helpers for the active AutoCAD document. They place multiline text in model space on a
 * dedicated layer, let the user pick entities and return their handles, and store or read a long
 * string as extended data split into numbered chunks. Handles pass between the methods as
 * hexadecimal strings: GetSelectionSet produces them, and GetXData, SetXData and GetObjectId parse
 * them back with base 16. Methods that write lock the document and commit their transaction, while
 * the XData reader aborts its transaction because it only reads. SetXData writes each chunk as
 * name:index="value", which is the exact pattern GetXData searches for, so the two must change
 * together.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Welvidor.GlobalEntities;
using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

namespace Welvidor.PluginService
{
    public static class AutoCADUtils
    {

        /// <summary>
        /// Joins the major and minor parts of the running application's version with a dot; for
        /// example, major 3 and minor 1 give "3.1".
        /// </summary>
        public static string GetAutoCADVersion()
        {
            return String.Format("{0}.{1}", Autodesk.AutoCAD.ApplicationServices.Application.Version.Major.ToString(),
                Autodesk.AutoCAD.ApplicationServices.Application.Version.Minor.ToString());
        }


        /// <summary>
        /// Converts the WPF point to an AutoCAD point and adds an MText to model space under a
        /// document lock. The text goes on the "Brarania texts" layer, which is created if it is
        /// missing. The given style is used only if the text style table has it; otherwise the
        /// style set by SetDatabaseDefaults stays. Returns the new entity's id.
        /// </summary>
        public static ObjectId CreateMultilineText(string text, System.Windows.Media.Media3D.Point3D point, Vector3d direction, double width, string styleName, double defaultTextHeight)
        {
            Point3d loc = new Point3d(point.X, point.Y, point.Z);
            ObjectId objId = new ObjectId();
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            // The current layer is saved so it can be put back after the text layer is made
            // current for the new entity.
            ObjectId oldLayer = db.Clayer;
            using (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // GetLayer may add the layer inside this same transaction, so that layer only
                    // persists because of the Commit below.
                    db.Clayer = GetLayer(tr, db, "Brarania texts");
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    MText ent = new MText();
                    // Defaults are applied first so that the explicit location, direction, width
                    // and height set next override them.
                    ent.SetDatabaseDefaults();
                    ent.Location = loc;
                    ent.Direction = direction;
                    ent.Width = width;
                    ent.TextHeight = defaultTextHeight;
                    TextStyleTable tst = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    if (tst.Has(styleName))
                    {
                        ent.TextStyleId = tst[styleName];
                    }
                    ent.LineWeight = LineWeight.ByLayer;
                    ent.Contents = text;
                    // db.Clayer now holds the text layer, so the entity is placed on it rather
                    // than on the caller's layer.
                    ent.SetLayerId(db.Clayer, true);
                    btr.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                    objId = ent.Id;
                    // The caller's current layer is restored before committing, so the layer
                    // switch is not visible after the call.
                    db.Clayer = oldLayer;
                    tr.Commit();
                }
            }
            return objId;
        }


        /// <summary>
        /// Looks up a layer by name and creates it if absent, with ACI colour 3 and the given name,
        /// inside the caller's transaction; the caller must commit for a new layer to persist.
        /// Returns the layer's id, or the database's current layer if the layer table could not be
        /// read.
        /// </summary>
        public static ObjectId GetLayer(Transaction trans, Database db, string layerName)
        {
            LayerTable layerTable = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            if (layerTable != null && !layerTable.Has(layerName))
            {
                using (LayerTableRecord layerTableRecord = new LayerTableRecord())
                {
                    //set the properties of the newly created layer
                    layerTableRecord.Color = Color.FromColorIndex(ColorMethod.ByAci, (Int16)3);  //green
                    layerTableRecord.Name = layerName;

                    //add the new layer to layer table
                    trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
                    layerTable.Add(layerTableRecord);
                    trans.AddNewlyCreatedDBObject(layerTableRecord, true);
                }
            }

            //set to created layer if exists
            if (layerTable != null && layerTable.Has(layerName))
            {
                return layerTable[layerName];
            }
            else
            {
                return db.Clayer;
            }
        }


        /// <summary>
        /// Prompts the user to select objects and returns the handles of the selected entities; the
        /// outcome is reported through retVal. When singleSelection is true, the prompt ends after
        /// one pick. On cancel or error the returned set is empty. Any other prompt status, such as
        /// None, is reported as OK with an empty set.
        /// </summary>
        public static AutocadHandles GetSelectionSet(string prompt, ref SelectObjectsRetVal retVal, bool singleSelection = false)
        {
            AutocadHandles set = new AutocadHandles();

            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    using (Transaction t = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            PromptSelectionOptions pr = new PromptSelectionOptions();
                            pr.SingleOnly = singleSelection;
                            pr.SinglePickInSpace = singleSelection;
                            pr.MessageForAdding = prompt;

                            PromptSelectionResult prompt_result = doc.Editor.GetSelection(pr);
                            if (prompt_result.Status == PromptStatus.OK)
                            {
                                foreach (SelectedObject item in prompt_result.Value)
                                {
                                    if (item != null)
                                    {
                                        // Selected objects that are not entities are skipped.
                                        Entity ent = t.GetObject(item.ObjectId, OpenMode.ForRead) as Entity;
                                        if (ent != null)
                                        {
                                            // Handle.ToString gives the hexadecimal form, which
                                            // GetXData, SetXData and GetObjectId parse back with
                                            // base 16.
                                            set.Add(ent.Handle.ToString());
                                        }
                                    }
                                }
                                retVal = SelectObjectsRetVal.OK;
                            }
                            else if (prompt_result.Status == PromptStatus.Cancel)
                            {
                                retVal = SelectObjectsRetVal.Cancelled;
                            }
                            else if (prompt_result.Status == PromptStatus.Error)
                            {
                                retVal = SelectObjectsRetVal.Error;
                            }
                            else
                            {
                                retVal = SelectObjectsRetVal.OK;
                            }
                        }
                        catch (System.Exception)
                        {
                            // Aborting discards the transaction; nothing is written here, so no
                            // changes are lost.
                            t.Abort();
                            retVal = SelectObjectsRetVal.Error;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                retVal = SelectObjectsRetVal.Error;
            }

            return set;
        }


        /// <summary>
        /// Result of GetSelectionSet, returned through its ref parameter.
        /// </summary>
        public enum SelectObjectsRetVal { OK = 0, Cancelled = 1, Error = 2 };

        /// <summary>
        /// AcadObject is converted as a hexadecimal handle string. Reads the entity's XData for
        /// AppName and joins the string chunks numbered 1, 2, 3 and so on, stopping at the first
        /// missing number. For example, Note:1="abc" and Note:2="de" give "abcde". Returns an empty
        /// string if the application has no XData or chunk 1 is absent. Any failure is rethrown as
        /// CustomException.
        /// </summary>
        public static string GetXData(dynamic AcadObject, string AppName, string StringName)
        {
            StringBuilder xdataBuf = new StringBuilder();

            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using (Transaction t = doc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Autodesk.AutoCAD.DatabaseServices.Handle inHandl = new Autodesk.AutoCAD.DatabaseServices.Handle(System.Convert.ToInt64(AcadObject, 16));
                        Entity ent = (Entity)t.GetObject(doc.Database.GetObjectId(false, inHandl, 0), OpenMode.ForRead);

                        if (ent != null)
                        {
                            using (ResultBuffer buf = ent.GetXDataForApplication(AppName))
                            {
                                if (buf != null)
                                {
                                    TypedValue[] tvs = buf.AsArray();

                                    bool found = true;
                                    // A chunk number greater than the number of typed values
                                    // cannot exist, so the loop stops there, or earlier once a
                                    // number is not found.
                                    for (int i = 0; i < tvs.Length && found; i++)
                                    {
                                        StringBuilder strTmp = new StringBuilder();
                                        // The prefix includes =" so that looking for chunk 1
                                        // (Note:1=") cannot match chunk 10 (Note:10=").
                                        strTmp.AppendFormat("{0}:{1}=\"", StringName, (i + 1).ToString());

                                        found = false;
                                        for (int j = 0; j < tvs.Length; j++)
                                        {
                                            if (tvs[j].TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                                            {
                                                // IndexOf returning 0 means the stored string starts
                                                // with the prefix; any other string value is
                                                // ignored.
                                                if (((string)tvs[j].Value).IndexOf(strTmp.ToString()) == 0)
                                                {
                                                    // Removes the prefix and the closing quote: the kept
                                                    // length is the total length minus the prefix length
                                                    // minus 1.
                                                    xdataBuf.Append(((string)tvs[j].Value).Substring(strTmp.Length, ((string)tvs[j].Value).Length - strTmp.Length - 1));
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new CustomException(ex.ToString());
                    }
                    finally
                    {
                        // Aborting in finally ends the read-only transaction on both success and
                        // failure.
                        t.Abort();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception that is already a CustomException is rethrown as is, so it is not
                // wrapped twice.
                throw ex as CustomException ?? new CustomException(ex.ToString());
            }
            return xdataBuf.ToString();
        }

        /// <summary>
        /// Splits StringValue into numbered chunks and stores them, after AppName, as the entity's
        /// XData. GetXData reads this same format back.
        /// </summary>
        public static void SetXData(string ObjectHandle, string AppName, string StringName, string StringValue)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    using (Transaction t = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            Autodesk.AutoCAD.DatabaseServices.Handle inHandl = new Autodesk.AutoCAD.DatabaseServices.Handle(System.Convert.ToInt64(ObjectHandle, 16));
                            Entity ent = (Entity)t.GetObject(doc.Database.GetObjectId(false, inHandl, 0), OpenMode.ForWrite);

                            // The application name has to be registered in the database before
                            // XData using it is assigned.
                            AddRegAppTableRecord(t, doc.Database, AppName);

                            ResultBuffer buf = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AppName));

                            // Each chunk string is StringName, a colon, the index, an equals sign
                            // and two quotes around the text, so the text part is shortened by the
                            // name length and 6 more characters below 255. For example, a name of
                            // "Note" gives 245.
                            int splitLength = 255 - StringName.Length - 2 - 4;
                            // This is one more than the chunk count. For example, with a text
                            // length of 245, 500 characters give 500/245 + 1 = 3 chunks, so length
                            // = 4 and i runs 1..3 with lengths 245, 245 and 10. An empty value
                            // gives length 1, so only the application name is stored.
                            int length = 1 + ((StringValue.Length % splitLength) == 0 ? StringValue.Length / splitLength : StringValue.Length / splitLength + 1);
                            for (int i = 1; i < length; i++)
                            {
                                buf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString,
                                    string.Format("{0}:{1}=\"{2}\"",
                                    StringName,
                                    i,
                                    StringValue.Substring((i - 1) * (splitLength), i * splitLength < StringValue.Length ? (splitLength) : StringValue.Length - (i - 1) * (splitLength)))));
                            }

                            // The buffer is disposed once it has been assigned to the entity.
                            using (buf)
                            {
                                ent.XData = buf;
                            }

                            t.Commit();
                        }
                        catch (System.Exception ex)
                        {
                            // Aborting rolls back the application registration as well as the
                            // entity change.
                            t.Abort();
                            throw new CustomException(ex.ToString());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex as CustomException ?? new CustomException(ex.ToString());
            }
        }

        /// <summary>
        /// Adds name to the registered application table if it is not already there, upgrading the
        /// table to write only in that case. The new record lives in the caller's transaction and
        /// persists only if that transaction commits.
        /// </summary>
        private static void AddRegAppTableRecord(Transaction tr, Database db, string name)
        {
            RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            if (!rat.Has(name))
            {
                rat.UpgradeOpen();
                RegAppTableRecord ratr = new RegAppTableRecord();
                ratr.Name = name;
                rat.Add(ratr);
                tr.AddNewlyCreatedDBObject(ratr, true);
            }
        }

        /// <summary>
        /// Converts a hexadecimal handle string to the active database's ObjectId. If the lookup
        /// fails, it returns a null ObjectId instead of throwing; a string that is not valid
        /// hexadecimal still throws from Convert.ToInt64, which sits outside the try.
        /// </summary>
        public static ObjectId GetObjectId(string handleStr)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            long handleInt = Convert.ToInt64(handleStr, 16);
            Handle handle = new Handle(handleInt);
            ObjectId id = new ObjectId();
            try
            {
                id = doc.Database.GetObjectId(false, handle, 0);
            }
            catch (Exception)
            {
                return new ObjectId();
            }
            return id;
        }

        /// <summary>
        /// log4net logger named after AutoCADUtils, shared by all the static methods.
        /// </summary>
        private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(AutoCADUtils));
 
    }  // end class AutoCADUtils

}
