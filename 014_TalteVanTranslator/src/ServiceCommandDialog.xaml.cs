/*
 * Asks for a password and closes with DialogResult true when GlobalUtilities accepts it. A wrong
 * entry clears the box and keeps the dialog open.
 */
using System;
using System.Threading;
using System.Windows;
using TalteVan.Globals;

namespace TalteVan.Translator
{
    public sealed partial class ServiceCommandDialog : Window
    {
        /// <summary>
        /// This counter is static, so failed tries add up across every instance of the dialog for
        /// the life of the process.
        /// </summary>
        private static Int32 _numberOfTries;

        public ServiceCommandDialog()
        {
            InitializeComponent();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            _numberOfTries++;
            // After 15 tries, each attempt waits longer. Try 16 waits 1 s and try 20 waits 5 s.
            // From try 25 on, the wait stays at 10 s.
            if (_numberOfTries > 15)
            {
                Thread.Sleep(1000*((_numberOfTries < 25 ? _numberOfTries : 25) - 15));
            }

            if (GlobalUtilities.IsAdminPasswordValid(_commandTextBox.Password))
            {
                DialogResult = true;
                // A correct password resets the delay.
                _numberOfTries = 0;
                MessageBox.Show(this, "Command accepted.", Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Close();
                return;
            }
            MessageBox.Show(this, "Wrong command.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            _commandTextBox.Password = "";
        }
    }
}
