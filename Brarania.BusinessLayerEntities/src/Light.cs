/*
 * Represents a light fitting whose mounting type is written into its parameter string as MT and
 * whose label text is its LightSource. The label is placed like the distribution box label, with a
 * smaller offset and an extra shift for pendant EVAC-F mounting.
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
	public class Light : ElectricProduct
	{
		[DataMember]
		public eMountType MountingType { get; set; }
		[DataMember]
		public string LightSource { get; set; }
        public bool IsAdditionalText { get; set; }
        /// <summary>
        /// Rewrites the MT entry with the numeric enum value through OverwriteQPDParam and caches
        /// the result in QpdParams.
        /// </summary>
        public override string GenerateQPDParams()
		{
			QpdParams = OverwriteQPDParam("MT", ((int)MountingType).ToString());
			return QpdParams;
        }
		public string GetInfoText()
		{
            return LightSource;
        }
        public Point3D GetInfoTextLocation()
        {
            double x = Position.X;
            double y = Position.Y;
            double z = Position.Z;
            Point3d point = new Point3d(x, y, z);

            Point3d newPoint = new Point3d(x - 190, y + 25, z);

            double angle = (float)Vector3D.AngleBetween(Direction, new Vector3D(1, 0, 0));

            // For pendant EVAC-F mounting, the unrotated offset moves 80 along -Y when the angle
            // will be folded by 180 below, and 80 along +Y otherwise. The same fold test is
            // repeated so both choices agree.
            if (MountingType == eMountType.PendantEvacF)
            {
                if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
                {
                    newPoint = newPoint.Subtract(new Vector3d(0, 80, 0));
                }
                else
                {
                    newPoint = newPoint.Add(new Vector3d(0, 80, 0));
                }
            }

            var trans = Matrix3d.Displacement(point.GetVectorTo(newPoint));

            if (angle > 90 || (Math.Abs(angle - 90) < 0.01 && Direction.Y < 0.01))
            {
                angle -= 180;
            }

            // Applies the displacement first, then rotates about Position. AngleBetween gives
            // degrees and Matrix3d.Rotation takes radians, and a negative Direction.Y flips the
            // sign.
            var rotmat = Matrix3d.Rotation((0.017453292519943295 * angle) * (Direction.Y < 0 ? -1 : 1), new Vector3d(0, 0, 1), point);
            trans = rotmat.PostMultiplyBy(trans);
            newPoint = point.TransformBy(trans);

            return new Point3D(newPoint.X, newPoint.Y, newPoint.Z);
        }
	}
}
