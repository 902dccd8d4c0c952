/*
 * WPF row control that shows one mobile device. When its data context is set, it writes the
 * device's index into a label. A delete click hands the cell itself to the shared devices
 * controller. Mouse hover turns the delete text red and puts a faint tint on the cell, and leaving
 * undoes both.
 */
using BrariTro.Controller;
using BrariTro.CoreClasses.ASN._1;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Interaction logic for DeviceCell.xaml
    /// </summary>
    public partial class DeviceCell
    {
        public DeviceCell()
        {
            // This builds indexLabel, which the handler below writes to. If the new context is not
            // a MobileDevice, the label content becomes null.
            InitializeComponent();
            // The controller reads the index of the device as an int.
            DataContextChanged += (sender, e) => indexLabel.Content = (e.NewValue as MobileDevice)?.getDeviceIndex().intValue();
        }

        private void deleteClicked(object sender, RoutedEventArgs e)
        {
            // The cell itself, not its device, goes to the controller singleton.
            DevicesOfIDController.getInstance().deleteClicked(this);
        }

        private void mouseEntered(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action( () =>
            {
                // Pure red marks delete as active. mouseLeft sets it back to white.
                this.delText.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }));
        }

        private void mouseLeft(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.delText.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }));
        }

        private void mouseEnteredCell(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // An alpha of 50 out of 255 lays a faint translucent white over the cell.
                this.Background = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255));
            }));
        }

        private void mouseLeftCell(object sender, MouseEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // A null brush removes the hover tint completely, rather than setting some fixed
                // color.
                this.Background = null;
            }));
        }
    }
}
