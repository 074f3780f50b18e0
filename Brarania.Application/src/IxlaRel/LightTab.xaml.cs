/*
 * Builds the electrical and lighting product panel and binds it to the given view model, so its
 * combo boxes and buttons work only through bindings.
 */
using Brarania.Application.ViewModels;
using System.Diagnostics;
using System.Windows.Controls;

namespace IxlaRel
{

    public partial class ElectricProductsTab : UserControl
    {
        public ElectricProductsTab(ElectricProductViewModel ElectricProductVM)
        {
            InitializeComponent();

            // Debug.WriteLine output appears only in DEBUG builds.
            Debug.WriteLine("-----------------------------------------------");
            Debug.WriteLine("------------INICIALIZACIÓN RIBBON LIGHT---------");
            Debug.WriteLine("-----------------------------------------------");
            this.DataContext = ElectricProductVM;
        }

    }
}
