/*
 * Represents a distribution box whose label text is its Sign. The label point comes from
 * offsetting the box Position and rotating that offset about the box so it follows Direction.
 */
using System;
using System.Runtime.Serialization;

using Autodesk.AutoCAD.Geometry;

using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Brarania.BusinessLayerEntities
{
	[Serializable]
	[DataContract]
	public class DistributionBox : ElectricProduct
	{
		#region Properties
		public bool IsAdditionalText { get; set; }
		public string Sign { get; set; }
		#endregion
		#region Methods
		public override string GenerateQPDParams()
		{
			return QpdParams;
		}
		public string GetInfoText()
		{
			return Sign;
		}
        /// <summary>
        /// The point is moved 260 left and 400 up from Position, then rotated about Position in the
        /// XY plane. For example, Direction (-1,0,0) gives an angle of 180, which folds to 0 below,
        /// so the label sits at Position + (-260, 400).
        /// </summary>
        public Point3D GetInfoTextLocation()
        {
            double x = Position.X;
            double y = Position.Y;
            double z = Position.Z;

            Point3d point = new Point3d(x, y, z);
            Point3d newPoint = new Point3d(x - 260, y + 400, z);

            double angle = (float)Vector3D.AngleBetween(Direction, new Vector3D(1, 0, 0));

            var trans = Matrix3d.Displacement(point.GetVectorTo(newPoint));

            // AngleBetween is unsigned, from 0 to 180 degrees, so angles above 90, or about 90
            // with Direction.Y below 0.01, drop by 180. The angle then gets its sign from
            // Direction.Y.
            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
            {
                angle -= 180;
            }

            var rotmat = Matrix3d.Rotation((0.017453292519943295 * angle) * (Direction.Y < 0 ? -1 : 1), new Vector3d(0, 0, 1), point);
            trans = rotmat.PostMultiplyBy(trans);
            newPoint = point.TransformBy(trans);

            return new Point3D(newPoint.X, newPoint.Y, newPoint.Z);
        }
		#endregion
	}
}
