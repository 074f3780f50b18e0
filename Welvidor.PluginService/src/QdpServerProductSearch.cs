/*
 * Creates a CProductSearch with the shared setup: the version cap, the main data source, English
 * descriptions and the HVAC part class.
 */
using log4net;
using TorviLix;
using Welvidor.GlobalEntities;
using System.Runtime.Remoting;

namespace Welvidor.PluginService
{
	class QdpServerProductSearch
	{
		public static TorviLix.CProductSearch Create()
		{
			CProductSearch ProductSearch = new TorviLix.CProductSearch();
			ProductSearch.setQmodelMaxVersionId((short)1306);
			ProductSearch.setDataSource(TorviLix.dataSourceIds.DPID_MAIN);
			ProductSearch.setDescriptionLng("English");
			ProductSearch.setPc(TorviLix.partClassId.PID_HVAC);
			return ProductSearch;

		}
	}
}
