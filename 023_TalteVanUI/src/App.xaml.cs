using System.Windows;

namespace TalteVan.UI
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App
  {
  }
}
