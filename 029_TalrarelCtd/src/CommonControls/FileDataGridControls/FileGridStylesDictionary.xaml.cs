/*
 * WPF code-behind whose constructor calls InitializeComponent, which loads the dictionary's
 * XAML-declared resources into this instance.
 */
using System.Windows;

namespace Talrarel.Ctd.CommonControls.FileDataGridControls
{
    public sealed partial class FileGridStylesDictionary : ResourceDictionary
    {
        public FileGridStylesDictionary()
        {
            InitializeComponent();
        }
    }
}
