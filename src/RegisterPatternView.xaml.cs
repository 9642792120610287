/*
 * Code-behind for the pattern registration user control; the constructor only loads its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using Aurora.Api;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilUI {
    public partial class RegisterPatternView : UserControl {
        public RegisterPatternView() {
            InitializeComponent();
        }

        private void On_CancelClick(object sender, RoutedEventArgs e) {
        }
    }
}
