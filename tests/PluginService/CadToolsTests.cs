/*
 * Drawing tools of the plug-in service over the CAD host stand-in: the placing jig's transform
 * (Jiggler.TransformEntities after the user's input) and extended data stored in chunks (AutoCADUtils).
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Welvidor.PluginService;
using Xunit;

namespace Brarania.Tests.PluginService
{
    /// <summary>
    /// Tests Jiggler's placement transform and the extended-data helpers of AutoCADUtils against
    /// the active document. TestJiggler holds one MText one unit right of its base point. Its Give
    /// method sets JigAction and then calls Sampler with a TypedInput, so a move and a scale are
    /// applied without a user before TransformEntities runs.
    /// </summary>
    public class CadToolsTests
    {
        // What the user gives in the drag: a picked point, and a typed number (the host reads an angle in degrees).
        private class TypedInput : JigPrompts
        {
            public Point3d Point;
            public double Number;

            public override PromptPointResult AcquirePoint(JigPromptPointOptions options) => new PromptPointResult(PromptStatus.OK, "", Point);

            /// <summary>
            /// The typed number is converted from degrees to radians, so 90 becomes π/2.
            /// </summary>
            public override PromptDoubleResult AcquireAngle(JigPromptAngleOptions options) => new PromptDoubleResult(PromptStatus.OK, "", Number * Math.PI / 180);

            public override PromptDoubleResult AcquireDistance(JigPromptDistanceOptions options) => new PromptDoubleResult(PromptStatus.OK, "", Number);
        }

        private class TestJiggler : Jiggler
        {
            /// <summary>
            /// The text sits one unit right of the base point (10,10,0), which gives the scaling
            /// step an offset to grow.
            /// </summary>
            public readonly MText Text = new MText { Location = new Point3d(11, 10, 0) };

            public TestJiggler(bool position, bool scale) : base(new Point3d(10, 10, 0), position, scale, false)
            {
                AddEntity(Text);
            }

            public void Give(JigglerAction action, TypedInput input)
            {
                JigAction = action;
                Sampler(input);
            }
        }

        [Fact]
        public void TransformEntities_WithoutInput_LeavesEntitiesInPlace()
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            TestJiggler fixedJig = new TestJiggler(false, false);
            fixedJig.TransformEntities();
            // With both flags off, nothing moves.
            Assert.Equal(new Point3d(11, 10, 0), fixedJig.Text.Location);

            // A UCS displaced by (500,250) must not shift a movable jig that has sampled no point.
            editor.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(500, 250, 0));
            try
            {
                TestJiggler movingJig = new TestJiggler(true, false);
                movingJig.TransformEntities();
                Assert.Equal(new Point3d(11, 10, 0), movingJig.Text.Location);
            }
            finally
            {
                // Resetting to identity keeps the displacement out of later tests on the same
                // document.
                editor.CurrentUserCoordinateSystem = Matrix3d.Identity;
            }
        }

        [Fact]
        public void TransformEntities_MovedAndScaled_ScalesAboutPlacedBasePoint()
        {
            TestJiggler jig = new TestJiggler(true, true);
            // Worked through: the base (10,10) moves to (100,50), and the text's offset (1,0) from
            // it doubles to (2,0), so the text ends at (102,50).
            jig.Give(Jiggler.JigglerAction.JigglerActionMove, new TypedInput { Point = new Point3d(100, 50, 0) });
            jig.Give(Jiggler.JigglerAction.JigglerActionScale, new TypedInput { Number = 2 });
            jig.TransformEntities();
            // The coordinates are compared to 9 decimal places, since the scale is floating point.
            Assert.Equal(102, jig.Text.Location.X, 9);
            Assert.Equal(50, jig.Text.Location.Y, 9);
        }

        [Fact]
        public void SetXData_LongValue_StoresEntriesWithinHostLimitAndReadsBack()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            MText text = new MText();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Appending to model space gives the entity a handle, which SetXData and GetXData
                // take as a string.
                BlockTable blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                ((BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite)).AppendEntity(text);
            }
            // Joining 0 through 299 gives 10 + 180 + 600 = 790 characters, so the value needs more
            // than three 255-character entries.
            string value = string.Concat(Enumerable.Range(0, 300));

            AutoCADUtils.SetXData(text.Handle.ToString(), "CadToolsTests", "ExpData", value);

            // Each stored string entry must be at most 255 characters long.
            Assert.All(text.GetXDataForApplication("CadToolsTests").AsArray(), tv => Assert.True(((string)tv.Value).Length <= 255));
            // Reading back must rejoin the entries into the original 790 characters.
            Assert.Equal(value, AutoCADUtils.GetXData(text.Handle.ToString(), "CadToolsTests", "ExpData"));
        }
    }
}
