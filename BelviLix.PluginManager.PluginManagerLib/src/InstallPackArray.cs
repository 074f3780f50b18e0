/*
 * Container whose products array receives a list of install packs.
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPackArray
    {
        private InstallPack[] _products;
        public InstallPack[] products { get { return _products; } set { _products = value; } }
    }
}
