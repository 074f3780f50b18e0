/*
 * Builds the extract air device panel and binds all its fields to the supplied device view model.
 */
using Brarania.Application.ViewModels;
using System.Windows.Controls;

namespace IxlaRel
{

    public partial class ExtractAirTab : UserControl
    {
        public ExtractAirTab(DeviceViewModel DeviceVM)
        {
            InitializeComponent();
            this.DataContext = DeviceVM;
        }

    }
}
