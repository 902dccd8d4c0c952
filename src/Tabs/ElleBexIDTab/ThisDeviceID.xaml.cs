using BrariTro.Controller;
using BrariTro.CoreClasses.ASN._1;
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Interaction logic for ThisDeviceID.xaml
    /// </summary>
    public partial class ThisDeviceID : UserControl
    {
        public ThisDeviceID()
        {
            this.InitializeComponent();
            // The controller reads the index of the device as an int.
            DataContextChanged += (sender, e) => indexLabel.Content = (e.NewValue as MobileDevice)?.getDeviceIndex().intValue();
        }

        /// <summary>
        /// Passes this row itself, so the controller knows which device entry's delete button was
        /// pressed.
        /// </summary>
        private void deleteClicked(object sender, RoutedEventArgs e)
        {
            DevicesOfIDController.getInstance().deleteClicked(this);
        }

    }
}
