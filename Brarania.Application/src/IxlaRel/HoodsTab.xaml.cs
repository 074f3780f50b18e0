/*
 * Runs the kitchen hood input panel. Each dimension box selects its whole text on focus, so typing
 * replaces the old value. Every side and jacket check box asks the bound hood view model to redraw
 * its picture when it is checked or unchecked. The only shared state is the view model passed to
 * the constructor, which the handlers read back through DataContext.
 */
using Brarania.Application.ViewModels;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IxlaRel
{
    public partial class HoodsTab : UserControl
    {
        public HoodsTab(HoodViewModel hoodVM)
        {
            InitializeComponent();

            Debug.WriteLine("-----------------------------------------------");
            Debug.WriteLine("------------INICIALIZACIÓN RIBBON HOOD----------");
            Debug.WriteLine("-----------------------------------------------");
            // This is set after InitializeComponent, so the bindings resolve against controls that
            // already exist.
            this.DataContext = hoodVM;
        }

        private void HoodLengthValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodLengthValue.SelectAll();
        }

        private void HoodWidthValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodWidthValue.SelectAll();
        }

        private void HoodLengthExtraValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodLengthExtraValue.SelectAll();
        }

        private void HoodWidthExtraValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodWidthExtraValue.SelectAll();
        }

        private void HoodWidthRightValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodWidthRightValue.SelectAll();
        }

        private void HoodWidthLeftValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodWidthLeftValue.SelectAll();
        }

        private void HoodHeightValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            HoodHeightValue.SelectAll();
        }

        /// <summary>
        /// All sixteen side and jacket check boxes share this handler for both Checked and
        /// Unchecked, so any toggle triggers a redraw.
        /// </summary>
        private void Check_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The as-cast yields null when DataContext is unset or of another type, and then no
            // redraw happens.
            HoodViewModel vm = this.DataContext as HoodViewModel;
            if (vm != null)
            {
                vm.DrawPicture();
            }


        }
    }
}
