// Stand-in for the WPF Toolkit: its XAML namespace maps onto the stand-in's classes.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]
