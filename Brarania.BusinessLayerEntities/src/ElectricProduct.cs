/*
 * Empty QPDProduct subclass that Light and DistributionBox derive from.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;

namespace Brarania.BusinessLayerEntities
{
	[Serializable]
	[DataContract]
	public class ElectricProduct : QPDProduct
	{
	}
}
