/*
 * Builds the other parts panel (a box or cylinder obstacle) and binds it to the given view model.
 */
using Brarania.Application.ViewModels;
using System.Windows.Controls;

namespace IxlaRel
{
    public partial class OtherPartTab : UserControl
    {
        public OtherPartTab(OtherPartViewModel otherPartVM)
        {
            InitializeComponent();
            this.DataContext = otherPartVM;
        }
    }
}
