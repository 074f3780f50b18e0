/*
 * Builds the supply air device panel, binding airflow and device choices to the supplied view
 * model.
 */
using Brarania.Application.ViewModels;
using System.Windows.Controls;

namespace IxlaRel
{

    public partial class SupplyAirTab : UserControl
    {
        public SupplyAirTab(DeviceViewModel DeviceVM)
        {
            InitializeComponent();
            this.DataContext = DeviceVM;
        }
    }
}
