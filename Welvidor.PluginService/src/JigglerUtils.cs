/*
 * Runs the Jiggler drag on entities given as hexadecimal handle strings, inside an exclusive
 * document lock and a database transaction, and reports whether the user finished or cancelled.
 * Jigg calls Editor.Drag repeatedly, moving the jig on to whichever enabled feature still lacks a
 * value. It commits once every enabled feature has a value, or when the BasePoint or hidden
 * carriage-return keyword comes back; in the keyword case it reopens the entities in a new
 * transaction. Static flags shared with CancelJiggling let another caller send escapes while a
 * drag runs, and stop those escapes from being sent twice.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Media.Media3D;
using System.Windows;
using Autodesk.AutoCAD.EditorInput;

namespace Welvidor.PluginService
{
    public class JigglerUtils
    {
        public enum JigglingResult
        {
            JigglingResultOk = 0,
            JigglingResultCancelled = 1
        }

        /// <summary>
        /// These are static, so only one drag is tracked across all callers. Jigg resets both
        /// before returning.
        /// </summary>
        static bool mJigglingStarted = false;
        static bool cancelCalled = false;
        public JigglerUtils()
        {
        }

        public static JigglingResult Jigg(AutocadHandles handles, Point3D position, bool positionEntity = true, bool scaleEntity = false, bool rotateEntity = true)
        {
            JigglingResult retCode = JigglingResult.JigglingResultOk;

            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                // The exclusive write lock covers the whole loop, because the entities are opened
                // for write and transformed.
                using (DocumentLock docLock = doc.LockDocument(DocumentLockMode.ExclusiveWrite, null, null, true))
                {

                    Jiggler jiggle = new Jiggler(new Autodesk.AutoCAD.Geometry.Point3d(position.X, position.Y, position.Z), positionEntity, scaleEntity, rotateEntity);

                    // The first enabled feature, in the order move, scale, rotate, sets the
                    // opening mode. With no feature enabled, the drag opens in move mode.
                    if (positionEntity)
                        jiggle.JigAction = Jiggler.JigglerAction.JigglerActionMove;
                    else if (scaleEntity)
                        jiggle.JigAction = Jiggler.JigglerAction.JigglerActionScale;
                    else if (rotateEntity)
                        jiggle.JigAction = Jiggler.JigglerAction.JigglerActionRotate;
                    else
                        jiggle.JigAction = Jiggler.JigglerAction.JigglerActionMove;

                    bool bCanceled = false;
                    Transaction tr = null;
                    bool bFirstRun = true;

                    while (true)
                    {
                        mJigglingStarted = true;

                        try
                        {
                            if (bFirstRun)
                            {
                                // On a rerun after a keyword commit, the previous transaction is
                                // already committed and is disposed here before a new one starts.
                                tr?.Dispose();
                                tr = db.TransactionManager.StartTransaction();

                                jiggle.ClearEntities();

                                foreach (String handleString in handles.GetHandlesList())
                                {
                                    // Each handle is a hexadecimal string, so "2A" becomes 42. A
                                    // malformed string throws and ends up in the inner catch,
                                    // which aborts.
                                    Int64 value = Convert.ToInt64(handleString, 16);

                                    Autodesk.AutoCAD.DatabaseServices.Handle hnd = new Autodesk.AutoCAD.DatabaseServices.Handle(value);

                                    ObjectId id = db.GetObjectId(false, hnd , 0);

                                    // Opened for write so that TransformEntities can change it.
                                    // The cast throws if the handle names something that is not an
                                    // entity.
                                    Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);

                                    jiggle.AddEntity(ent);

                                }

                                bFirstRun = false;

                            }

                            // Perform the jig operation
                            PromptResult dragResult = doc.Editor.Drag(jiggle);

                            if (dragResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                // Commits only when every enabled feature has its flag set;
                                // disabled features are skipped. For example, with scaleEntity
                                // false, IsScaleSelected is not tested.
                                if (((!positionEntity) || (jiggle.IsPositionSelected == positionEntity)) && ((!scaleEntity) || (jiggle.IsScaleSelected == scaleEntity)) && ((!rotateEntity) || (jiggle.IsRotationSelected == rotateEntity)))
                                {
                                    jiggle.TransformEntities();

                                    // Commit the transaction
                                    tr.Commit();
                                }
                            }
                            else if (dragResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword)
                            {
                                // BasePoint or the carriage-return keyword commits the work so far
                                // and reloads the entities on the next pass. Other keywords only
                                // loop, with the jig already in its new mode.
                                if ((String.Compare(dragResult.StringResult, "BasePoint") == 0) ||
                                    (String.Compare(dragResult.StringResult, "\r") == 0))
                                {
                                    jiggle.TransformEntities();

                                    tr.Commit();

                                    // We are going to do one more cycle ... with an empty selection so we can select another element.
                                    bFirstRun = true;
                                }
                            }
                            else if (dragResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                            {
                                // bCanceled is never cleared, so the second Cancel during one call
                                // aborts. After the first Cancel, the loop continues only while
                                // some enabled feature still lacks a value.
                                if (bCanceled)
                                {
                                    tr.Abort();

                                    retCode = JigglingResult.JigglingResultCancelled;

                                    break;
                                }
                                else
                                {
                                    bCanceled = true;
                                }
                            }
                            else
                            {
                                // Any other drag status aborts and reports cancellation.
                                tr.Abort();

                                retCode = JigglingResult.JigglingResultCancelled;

                                break;
                            }

                            // After an accepted value, moves the jig on to the first enabled
                            // feature that is still unset, in the order move, scale, rotate.
                            if ((dragResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) && (positionEntity == true) && (jiggle.IsPositionSelected == false))
                            {
                                jiggle.JigAction = Jiggler.JigglerAction.JigglerActionMove;
                            }
                            else if ((dragResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) && (scaleEntity == true) && (jiggle.IsScaleSelected == false))
                            {
                                jiggle.JigAction = Jiggler.JigglerAction.JigglerActionScale;
                            }
                            else if ((dragResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) && (rotateEntity == true) && (jiggle.IsRotationSelected == false))
                            {
                                jiggle.JigAction = Jiggler.JigglerAction.JigglerActionRotate;
                            }


                        }
                        catch (Exception ex)
                        {
                            // tr is already started here, because the only code before
                            // StartTransaction cannot throw.
                            tr.Abort();

                            retCode = JigglingResult.JigglingResultCancelled;

                            MessageBox.Show(ex.Message);

                            break;
                        }

                        // Repeats until every enabled feature has a value, then leaves; the
                        // transaction is disposed just below.
                        if (((positionEntity) && (!jiggle.IsPositionSelected)) || ((scaleEntity) && (!jiggle.IsScaleSelected)) || ((rotateEntity) && (!jiggle.IsRotationSelected)))
                        {
                            continue;
                        }

                        break;
                    }

                    tr?.Dispose();
                }
            }
            catch (Exception e)
            {
                retCode = JigglingResult.JigglingResultCancelled;
                MessageBox.Show(e.Message);
            }

            // Runs on every exit path, so a later CancelJiggling does nothing until the next Jigg
            // call.
            mJigglingStarted = false;

            cancelCalled = false;

            return retCode;
        }

        /// <summary>
        /// Acts only while Jigg is running, and at most once per Jigg call. Char 27 is the escape
        /// character, and it is sent twice because Jigg aborts only on a second Cancel.
        /// </summary>
        public static void CancelJiggling()
        {
            if (mJigglingStarted)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                if (cancelCalled == false)
                {
                    cancelCalled = true;

                    // Tell AutoCAD to cancel
                    doc.SendStringToExecute(((char)27).ToString() + ((char)27).ToString(), false, false, false);
                }
            }
        }
    }
}
