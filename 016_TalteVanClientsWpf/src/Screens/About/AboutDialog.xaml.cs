/*
 * About dialog whose link handler opens a fixed web address through the shell and whose cancel
 * handler closes the dialog.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;

namespace TalteVan.Clients.Wpf.Screens.About;

public partial class AboutDialog : SmartDialogBase
{
    public AboutDialog()
    {
        InitializeComponent();
    }
    
    private void LinkClicked(object sender, RoutedEventArgs e)
    {
        Process.Start("http://www.vendor.example");
    }
    
    private void CancelButtonClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
