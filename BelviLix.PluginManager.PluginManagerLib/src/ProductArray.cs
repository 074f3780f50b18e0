/*
 * Wraps an array of FileUpdate items, exposed under the property name products.
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
    public class ProductArray
    {
        private FileUpdate[] _products;


        public FileUpdate[] products
        {
            set { _products = value; }
            get { return _products; }
        }
    }
}
