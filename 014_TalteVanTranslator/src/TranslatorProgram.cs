using System;
using System.Windows;

namespace TalteVan.Translator
{
    public static class TranslatorProgram
    {
        [STAThread]
        public static void Main()
        {
            // It is declared outside the try so the catch can tell whether the main window was
            // created.
            TranslatorWindow translatorWindow = null;
            try
            {
                // It will be cleaner to use App.xaml, but we already have TranslatorWindow.xaml and making new XML file will take a while.
                var app = new Application();
                translatorWindow = new TranslatorWindow();
                app.Run(translatorWindow);
            }
            catch (Exception ex)
            {
                //if TranslatorWindow was already created, we will most likely be able to message to console, otherwise...
                Window errorWindow = translatorWindow;
                // If construction failed, a small centred window is shown instead. The exception
                // itself is not rethrown.
                if (errorWindow == null)
                {
                    errorWindow = new Window
                    {
                        Width = 50,
                        Height = 50,
                        Title = "Translator",
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    errorWindow.Show();
                }
                MessageBox.Show(errorWindow, ex.ToString(), "Translator", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
