namespace BelviLix.PluginManager.PluginManagerLib
{
    public class ProductArray
    {
        private FileUpdate[] products_Renamed;


        public FileUpdate[] products
        {
            set { products_Renamed = value; }
            get { return products_Renamed; }
        }
    }
}
