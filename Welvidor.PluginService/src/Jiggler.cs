/*
 * Drives an interactive AutoCAD drag (a DrawJig) that previews a set of entities as they are moved
 * and rotated, then applies the chosen move, scale and rotation to the entities themselves. On
 * each sample, Sampler passes control to one of four prompt methods, chosen by the current action.
 * Each prompt either stores a new value (displacement point, scale, angle or base point) and marks
 * it selected, or, on a keyword, switches the action and clears that action's selected flag.
 * WorldDraw redraws the entities through a matrix built from the stored points and angle. Callers
 * add entities, run the drag, read the Is...Selected flags and then call TransformEntities.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Welvidor.PluginService
{
    public class Jiggler : DrawJig
    {
        /// <summary>
        /// Chooses which prompt Sampler shows. In BasePoint mode, WorldDraw also draws nothing.
        /// </summary>
        public enum JigglerAction
        {
            JigglerActionMove = 1,
            JigglerActionRotate = 2,
            JigglerActionBasePoint = 3,
            JigglerActionScale = 4
        };

        /// <summary>
        /// Scale factor taken from the distance prompt. The starting value of 1 leaves sizes
        /// unchanged in TransformEntities.
        /// </summary>
        double mScaleDimension = 1;
        /// <summary>
        /// Angle from the angle prompt, applied about the UCS Z axis through the displacement
        /// point. The starting value of 0 means no rotation.
        /// </summary>
        double mRotationAngle = 0;
        /// <summary>
        /// Each Selected flag is set when its prompt accepts a value and cleared when the user
        /// switches to that prompt by keyword. JigglerUtils.Jigg keeps dragging until the flag of
        /// every enabled feature is set.
        /// </summary>
        bool mPositionSelected = false;
        bool mScaleSelected = false;
        bool mRotationSelected = false;
        /// <summary>
        /// Set once TransformEntities has applied the rotation. While it is set, neither the
        /// preview nor a further TransformEntities call rotates again; entering the scale or rotate
        /// prompt clears it.
        /// </summary>
        bool mRotationDone = false;
        bool mBasePointSelected = false;
        /// <summary>
        /// The three feature switches come from the constructor. They decide which keywords each
        /// prompt offers and which parts TransformEntities applies.
        /// </summary>
        bool mScaleFeature = false;
        List<Entity> mEntities = new List<Entity>();
        JigglerAction mJigglerAction = JigglerAction.JigglerActionMove;
        /// <summary>
        /// Current target point. The preview translates the entities by the vector from
        /// mBasePointBeforeSelection to this point.
        /// </summary>
        Point3d mDisplacementPoint = new Point3d(0, 0, 0);
        /// <summary>
        /// Reference point on the entities that is carried onto the displacement point. Only the
        /// base point prompt replaces it.
        /// </summary>
        Point3d mBasePointBeforeSelection = new Point3d(0, 0, 0);
        bool mPositionFeature = true;
        bool mRotateFeature = true;

        /// <summary>
        /// Both points start at StartPoint, so the first preview has a zero translation.
        /// </summary>
        public Jiggler(Point3d StartPoint, bool positionEntity, bool scaleEntity, bool rotateEntity)
        {
            mBasePointBeforeSelection = StartPoint;
            mDisplacementPoint = StartPoint;
            mPositionFeature = positionEntity;
			mScaleFeature = scaleEntity;
            mRotateFeature = rotateEntity;
        }

        public bool IsPositionSelected
        {
            get { return mPositionSelected; }
            set { mPositionSelected = value; }
        }

        public bool IsScaleSelected
        {
            get { return mScaleSelected; }
            set { mScaleSelected = value; }
        }

        public bool IsRotationSelected
        {
            get { return mRotationSelected; }
        }

        public bool IsBasePointSelected
        {
            get { return mBasePointSelected; }
        }

        public JigglerAction JigAction
        {
            set { mJigglerAction = value;}
            get { return mJigglerAction; }
        }

        public void AddEntity(Entity ent)
        {
            mEntities.Add(ent);
        }

        public void ClearEntities()
        {
            mEntities.Clear();
        }

        /// <summary>
        /// Read from the active document's editor on every use, so an active document must exist
        /// whenever the code draws or transforms.
        /// </summary>
        Matrix3d UCS
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem; }   
        }

        protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
        {
            if (mJigglerAction != JigglerAction.JigglerActionBasePoint)
            {

                // Shift from the base point to the displacement point. For example, base (0,0,0)
                // and displacement (10,5,0) give a shift of (10,5,0).
                Matrix3d mat = Matrix3d.Displacement(mBasePointBeforeSelection.GetVectorTo(mDisplacementPoint));

                WorldGeometry worldGeometry = draw.Geometry;

                // Set a matrix to place the entity properly
                if ((mJigglerAction != JigglerAction.JigglerActionBasePoint) && (!mRotationDone))
                {
                    // Rotation about the UCS Z axis through the displacement point. Because of
                    // PostMultiplyBy, the shift is applied first and the rotation second.
                    Matrix3d rotation = Matrix3d.Rotation(mRotationAngle, Vector3d.ZAxis.TransformBy(UCS), mDisplacementPoint);

                    mat = rotation.PostMultiplyBy(mat);
                }

                if (worldGeometry != null)
                {
                    // The pushed transform affects only the drawn copies up to the matching pop;
                    // the entities' own geometry is untouched.
                    worldGeometry.PushModelTransform(mat);

                    foreach (Entity ent in mEntities)
                    {
                        worldGeometry.Draw(ent);
                    }

                    // Don't forget that "pops" must complete "pushes"
                    worldGeometry.PopModelTransform();
                }

            }

            return true;
        }

        /// <summary>
        /// Prompts for the displacement point. A keyword switches the mode, clears the position
        /// flag and returns OK, so the drag redraws in the new mode. A picked point counts only if
        /// it lies more than Tolerance.Global.EqualPoint from the current one; picking the same
        /// point returns NoChange and leaves the flag as it was. Any other status returns Cancel.
        /// </summary>
        protected SamplerStatus SamplerActionMove(Autodesk.AutoCAD.EditorInput.JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts =
               new JigPromptPointOptions("\nDisplacement point:");

            if (mScaleFeature)
			{
               jigOpts.Keywords.Add("Scale");
			}

            if (mRotateFeature)
			{
               jigOpts.Keywords.Add("Rotation");
			}

            jigOpts.Keywords.Add("BasePoint");

            jigOpts.UserInputControls = (UserInputControls.Accept3dCoordinates
                    | UserInputControls.NullResponseAccepted
                    | UserInputControls.GovernedByUCSDetect
                    | UserInputControls.UseBasePointElevation);

            // Hidden, enabled keyword whose global name is a carriage return. JigglerUtils.Jigg
            // treats it like BasePoint and commits the work done so far.
            jigOpts.Keywords.Add("\r", "", "", false, true);

            // No rubber-band line from a base point while the displacement is chosen.
            jigOpts.UseBasePoint = false;

            PromptPointResult res = prompts.AcquirePoint(jigOpts);

            if (res.Status == PromptStatus.Keyword)
            {
                if (res.StringResult.CompareTo("Scale") == 0)
				{
                    mJigglerAction = JigglerAction.JigglerActionScale;
                    mScaleSelected = false;
				}

				if (res.StringResult.CompareTo("Rotation") == 0)
				{
					mJigglerAction = JigglerAction.JigglerActionRotate;
                    mRotationSelected = false;
				}

                if (res.StringResult.CompareTo("BasePoint") == 0)
				{
					mJigglerAction = JigglerAction.JigglerActionBasePoint;
                    mBasePointSelected = false;
				}

                mPositionSelected = false;

                return SamplerStatus.OK;
            }
            else
                if (res.Status == PromptStatus.OK)
                {

                    if ((mDisplacementPoint - res.Value).Length
                                >
                                Tolerance.Global.EqualPoint)
                    {
                        mDisplacementPoint = res.Value;
                        mPositionSelected = true;
                        return SamplerStatus.OK;
                    }

                }
                else
                {
                    return SamplerStatus.Cancel;
                }

            return SamplerStatus.NoChange;


        }

        /// <summary>
        /// Prompts for the scale as a distance measured from the displacement point, so a cursor
        /// 2.5 units away gives a scale of 2.5. Keywords switch the mode as in the move prompt, and
        /// any status other than Keyword or OK returns Cancel.
        /// </summary>
        protected SamplerStatus SamplerActionScale(Autodesk.AutoCAD.EditorInput.JigPrompts prompts)
        {
            JigPromptDistanceOptions jigOpts =
               new JigPromptDistanceOptions("\nScale:");

            if (mPositionFeature)
            {
               jigOpts.Keywords.Add("Displacement");
            }

            if (mRotateFeature)
            {
               jigOpts.Keywords.Add("Rotate");
            }

            jigOpts.Keywords.Add("BasePoint");


            jigOpts.UserInputControls =
                    (UserInputControls.Accept3dCoordinates
                     | UserInputControls.GovernedByUCSDetect
                     | UserInputControls.UseBasePointElevation);

            jigOpts.Keywords.Add("\r", "", "", false, true);

            // Set the base point and use dimensioning in the UI
            jigOpts.BasePoint = mDisplacementPoint;

            // Entering the scale prompt lets the preview and the next TransformEntities rotate
            // again.
            mRotationDone = false;

            jigOpts.UseBasePoint = true;


            PromptDoubleResult res = prompts.AcquireDistance(jigOpts);

            // Check if the user supplied keyword and switch
            if (res.Status == PromptStatus.Keyword)
			{
            	if (res.StringResult.CompareTo("Displacement") == 0)
            	{
	                mJigglerAction = JigglerAction.JigglerActionMove;
	                mPositionSelected = false;
            	}

				if (res.StringResult.CompareTo("Rotate") == 0)
				{
					mJigglerAction = JigglerAction.JigglerActionRotate;
					mRotationSelected = false;
				}

				if (res.StringResult.CompareTo("BasePoint") == 0)
				{
					mJigglerAction = JigglerAction.JigglerActionBasePoint;
					mBasePointSelected = false;
				}

				return SamplerStatus.OK;
			}
            else
                if (res.Status == PromptStatus.OK)
                {

                    // Example: with a current scale of 1, an input of 1 sets the flag but returns
                    // NoChange, while an input of 3 is stored and returns OK.
                    if (Math.Abs(mScaleDimension - res.Value) > Tolerance.Global.EqualPoint)
                    {
                        mScaleDimension = res.Value;
                        mScaleSelected = true;
                        return SamplerStatus.OK;
                    }
                    else
                        mScaleSelected = true;
                }
                else
                {
                    return SamplerStatus.Cancel;
                }

            return SamplerStatus.NoChange;


        }

        /// <summary>
        /// Same flow as the scale prompt, but for an angle measured around the displacement point.
        /// AcquireAngle returns radians, and that value goes straight into mRotationAngle.
        /// Re-entering an equal angle still marks rotation as selected.
        /// </summary>
        protected SamplerStatus SamplerActionRotate(Autodesk.AutoCAD.EditorInput.JigPrompts prompts)
        {
			JigPromptAngleOptions jigOpts =
			   new JigPromptAngleOptions("\nRotation angle:");

            if (mPositionFeature)
            {
               jigOpts.Keywords.Add("Displacement");
            }

            if (mScaleFeature)
            {
               jigOpts.Keywords.Add("Scale");
            }

            jigOpts.Keywords.Add("BasePoint");

			jigOpts.UserInputControls =
					(UserInputControls.Accept3dCoordinates
					 | UserInputControls.GovernedByUCSDetect
					 | UserInputControls.UseBasePointElevation);

			jigOpts.Keywords.Add("\r", "", "", false, true);

			// Set the base point and use dimensioning in the UI
			jigOpts.BasePoint = mDisplacementPoint;

            mRotationDone = false;

			jigOpts.UseBasePoint = true;

            PromptDoubleResult res =
                            prompts.AcquireAngle(jigOpts);

            // Check if the user supplied keyword and switch
            if (res.Status == PromptStatus.Keyword)
            {
            	if (res.StringResult.CompareTo("Displacement") == 0)
            	{
	                mJigglerAction = JigglerAction.JigglerActionMove;
	                mPositionSelected = false;
            	}

				if (res.StringResult.CompareTo("Scale") == 0)
				{
                    mJigglerAction = JigglerAction.JigglerActionScale;
                    mScaleSelected = false;
				}

				if (res.StringResult.CompareTo("BasePoint") == 0)
				{
					mJigglerAction = JigglerAction.JigglerActionBasePoint;
					mBasePointSelected = false;
				}

				return SamplerStatus.OK;
            }
            else
                if (res.Status == PromptStatus.OK)
                {

                    if (Math.Abs(mRotationAngle - res.Value) > Tolerance.Global.EqualPoint)
                    {
                        mRotationAngle = res.Value;
                        mRotationSelected = true;
                        return SamplerStatus.OK;
                    }
                    else
                        mRotationSelected = true;
                }
                else
                {
                    return SamplerStatus.Cancel;
                }

            return SamplerStatus.NoChange;


        }

        /// <summary>
        /// Prompts for a new base point without a rubber band and without offering a BasePoint
        /// keyword. Any accepted point replaces the base with no tolerance check and returns OK.
        /// Every status other than Keyword or OK returns Cancel.
        /// </summary>
        protected SamplerStatus SamplerActionBasePoint(Autodesk.AutoCAD.EditorInput.JigPrompts prompts)
        {

        	JigPromptPointOptions jigOpts =
               new JigPromptPointOptions("\nBase point:");

            if (mPositionFeature)
            {
               jigOpts.Keywords.Add("Displacement");
            }

            if (mScaleFeature)
            {
               jigOpts.Keywords.Add("Scale");
            }

            if (mRotateFeature)
            {
               jigOpts.Keywords.Add("Rotation");
            }


            jigOpts.Keywords.Add("\r", "", "", false, true);

            jigOpts.UserInputControls = (UserInputControls.Accept3dCoordinates
                    | UserInputControls.GovernedByUCSDetect
                    | UserInputControls.UseBasePointElevation);

            PromptPointResult res = prompts.AcquirePoint(jigOpts);

            // Check if the user supplied keyword and switch
            if (res.Status == PromptStatus.Keyword)
            {
               	if (res.StringResult.CompareTo("Displacement") == 0)
            	{
	                mJigglerAction = JigglerAction.JigglerActionMove;
	                mPositionSelected = false;
            	}

				if (res.StringResult.CompareTo("Scale") == 0)
				{
                    mJigglerAction = JigglerAction.JigglerActionScale;
                    mScaleSelected = false;
				}

				if (res.StringResult.CompareTo("Rotation") == 0)
				{
					mJigglerAction = JigglerAction.JigglerActionRotate;
					mRotationSelected = false;
				}

				return SamplerStatus.OK;
			}
            else
                if (res.Status == PromptStatus.OK)
                {
                    mBasePointBeforeSelection = res.Value;
                    mBasePointSelected = true;
                    return SamplerStatus.OK;
                }


            return SamplerStatus.Cancel;

        }
        /// <summary>
        /// Called by the drag for each input sample. Because it dispatches on the current action, a
        /// keyword handled in one prompt takes effect on the next sample.
        /// </summary>
        protected override SamplerStatus Sampler(Autodesk.AutoCAD.EditorInput.JigPrompts prompts)
        {

            if (mJigglerAction == JigglerAction.JigglerActionMove)
            {
                return SamplerActionMove(prompts);
            }

            if (mJigglerAction == JigglerAction.JigglerActionScale)
            {
                return SamplerActionScale(prompts);
            }

            if (mJigglerAction == JigglerAction.JigglerActionRotate)
            {
                return SamplerActionRotate(prompts);
            }

            if (mJigglerAction == JigglerAction.JigglerActionBasePoint)
            {
                return SamplerActionBasePoint(prompts);
            }

            return SamplerStatus.NoChange;

        }

        /// <summary>
        /// Changes the entities themselves, which must be open for write. The transform is a
        /// translation from the base point to the displacement point with Z forced to 0, then
        /// scaling about the moved base point, then rotation about the UCS Z axis through the
        /// displacement point. Example: base (2,3,4) and displacement (10,5,7) give a shift of
        /// (8,2,-4), scaling about (10,5,0) and rotation about an axis through (10,5,7).
        /// </summary>
        public void TransformEntities()
        {
            Matrix3d mat = Matrix3d.Identity;

            if (mPositionFeature)
            {
                Point3d midpoint = new Point3d(mDisplacementPoint.X, mDisplacementPoint.Y, 0);
                mat = Matrix3d.Displacement(mBasePointBeforeSelection.GetVectorTo(midpoint));
            }

            if (mScaleFeature)
            {
                // The scale is centred where the base point lands after the shift, and it is
                // applied after that shift.
                mat = Matrix3d.Scaling(mScaleDimension, mBasePointBeforeSelection.TransformBy(mat)).PostMultiplyBy(mat);
            }

            if ((mRotateFeature) && (!mRotationDone))
            {
                Matrix3d rotation = Matrix3d.Rotation(mRotationAngle, Vector3d.ZAxis.TransformBy(UCS), mDisplacementPoint);

                mat = rotation.PostMultiplyBy(mat);

                // Prevents a repeated call from rotating twice.
                mRotationDone = true;
            }

            foreach (Entity ent in mEntities)
            {
                ent.TransformBy(mat);
            }

        }
    }
}
