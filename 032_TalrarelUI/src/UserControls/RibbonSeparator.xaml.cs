namespace Talrarel.UI.UserControls
{
	/// <summary>
	/// Interaction logic for RibbonSeparator.xaml
	/// </summary>
	public partial class RibbonSeparator
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RibbonSeparator" /> class.
		/// </summary>
		public RibbonSeparator()
		{
			// Builds the separator from its XAML markup.
			this.InitializeComponent();
		}
	}
}
