/*
 * Holds the per-series state of one chart line: name, drawing color, a WPF brush made from the
 * same ARGB components, whether the line may be hidden, whether it is shown, and the text readout.
 * IsLineVisible and DisplayedValue change through SetProperty so bound views can follow edits.
 */
using System;
using Color = System.Drawing.Color;
using System.Windows.Media;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.LabAdv.DocumentView.Charting
{
    public class ChartCurrentValueModel : ModelBase
    {
        private bool _isLineVisible = true;
        private string _displayedValue;

        public ChartCurrentValueModel(string name, Color color, bool canChangeLineVisibility)
        {
            Name = name;
            Color = color;
            FrameColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
            CanChangeLineVisibility = canChangeLineVisibility;
        }

        public String Name { get; private set; }
        public Color Color { get; private set; }
        public Brush FrameColor { get; private set; }
        public bool CanChangeLineVisibility { get; private set; }

        public bool IsLineVisible
        {
            get { return _isLineVisible; }
            set { SetProperty(ref _isLineVisible, value); }
        }

        public string DisplayedValue
        {
            get { return _displayedValue; }
            set { SetProperty(ref _displayedValue, value); }
        }
    }
}
