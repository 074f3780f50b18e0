/*
 * Describes an obstacle product whose parameter string is rebuilt from integer dimensions
 * according to its geometry type.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Brarania.BusinessLayerEntities
{
	[Serializable]
	[DataContract]
	public class Obstacle : QPDProduct
	{
		[DataMember]
		public int dim1 { get; set; }
		[DataMember]
		public int dim2 { get; set; }
		[DataMember]
		public int dim3 { get; set; }
		[DataMember]
		public eGeometryType GeometryType { get; set; }
		/// <summary>
		/// Cylinders give H from dim1 and D from dim2, for example "H=500;D=200;". Boxes add W and
		/// L from dim2 and dim3. Any other type stores an empty string.
		/// </summary>
		public override string GenerateQPDParams()
		{
			StringBuilder sb = new StringBuilder();
			switch (GeometryType)
			{
				case eGeometryType.Cylinder:
					sb.Append(string.Format("H={0};D={1};", dim1.ToString(), dim2.ToString()));
					break;
				case eGeometryType.Box:
					sb.Append(string.Format("H={0};W={1};L={2};", dim1.ToString(), dim2.ToString(), dim3.ToString()));
					break;
				default:
					break;
			}
			QpdParams = sb.ToString();
			return QpdParams;
		}
	}
}
