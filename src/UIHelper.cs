/*
 * Shows a modal alert on a new STA thread, passing its title and text through static fields, and
 * blocks the caller until the box is closed.
 */
using System;
using System.Linq;
using BrariTro.Model;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Windows;
using System.Threading;


namespace BrariTro
{
    public class UIHelper
    {

        public static void showStandardAlertWithTitle(String ptitle, String pmessage) {

            Log.write("Showing Alert with title '" + ptitle + "' and msg '" + pmessage + "'");

            message = pmessage;
            title = ptitle;
           
            Thread showPopWindowThread = new Thread(showStandardAlertWithTitleOnMain);
            // WPF windows require a single-threaded apartment thread.
            showPopWindowThread.SetApartmentState(ApartmentState.STA);
            showPopWindowThread.Start();
            // Join blocks until ShowDialog returns, that is, until the user closes the alert.
            showPopWindowThread.Join();
            
        }



        /// <summary>
        /// Set by showStandardAlertWithTitle just before the thread starts, and read by the
        /// thread's method.
        /// </summary>
        static String title;
        
        static String message;

        public static void showStandardAlertWithTitleOnMain () {

            CustomMessageBox alertBox = new CustomMessageBox();
            
            alertBox.setStandardIcon();
            alertBox.setTitle(title);
            alertBox.setText(message);
            alertBox.addOKButton();
            alertBox.Topmost = true;
            alertBox.ShowDialog();

        }


   }
}
