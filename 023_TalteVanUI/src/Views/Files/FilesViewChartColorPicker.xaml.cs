using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Picks a chart line's colour among the named colours. The chart's setting takes the colour
    /// on OK; Cancel leaves it as it was.
    /// </summary>
    public partial class FilesViewChartColorPicker : Window
    {
        private readonly FilesViewTimeSeriesChartSettings _settings;

        public FilesViewChartColorPicker(FilesViewTimeSeriesChartSettings settings)
        {
            _settings = settings;
            InitializeComponent();
            ColorList.ItemsSource = typeof(Colors).GetProperties()
                .Select(p => new KeyValuePair<string, SolidColorBrush>(p.Name, new SolidColorBrush((Color)p.GetValue(null, null))))
                .ToList();
            Owner = AppContext.MainWindow;
        }

        /// <summary>The picker part of the window: the colour it starts on and the one chosen.</summary>
        public FilesViewChartColorPicker ChartColorPicker
        {
            get { return this; }
        }

        public Color SelectedColor
        {
            get
            {
                var selected = ColorList.SelectedItem as KeyValuePair<string, SolidColorBrush>?;
                return selected == null ? _selectedColor : selected.Value.Value.Color;
            }
            set
            {
                _selectedColor = value;
                ColorList.SelectedItem = ColorList.Items.Cast<KeyValuePair<string, SolidColorBrush>>().FirstOrDefault(c => c.Value.Color == value);
            }
        }

        private Color _selectedColor;

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_settings != null)
            {
                _settings.LineColor = SelectedColor.ToString();
            }
            Close();
        }
    }
}
