/*
 * Ribbon code-behind whose click handlers write straight into the view model. Five handlers each
 * pick one sample list type, and two flip a chart option on or off. No handler reads the sender or
 * the event arguments, so a handler can be wired to any control.
 */
using System;
using System.Windows;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.Ribbon.Charts
{
	public sealed partial class ChartsRibbonGroup : MvvmRibbonGroup<ChartsRibbonGroupModel>
	{
		public ChartsRibbonGroup()
		{
			InitializeComponent();
		}

		private void DownSamplesActivate( Object sender, RoutedEventArgs e1 )
		{
			ViewModel.SampleListType = SampleListType.DownOnly;
		}

		private void UpSamplesActivate( Object sender, RoutedEventArgs e1 )
		{
			ViewModel.SampleListType = SampleListType.UpOnly;
		}

		private void DownAnUpSamplesActivate( Object sender, RoutedEventArgs e1 )
		{
			ViewModel.SampleListType = SampleListType.DownAndUp;
		}

		private void ProcessedSamplesActivate( Object sender, RoutedEventArgs e1 )
		{
			ViewModel.SampleListType = SampleListType.Processed;
		}

		private void RawSamplesActivate( Object sender, RoutedEventArgs e1 )
		{
			ViewModel.SampleListType = SampleListType.Raw;
		}

		private void AutoFitGraphsActivate( Object sender, RoutedEventArgs e1 )
		{
			// Toggles rather than sets, so each click inverts the current state, including a state
			// changed elsewhere on the view model.
			ViewModel.IsAutoFitChartEnabled = !ViewModel.IsAutoFitChartEnabled;
		}

		private void ShowSamplesActivate( Object sender, RoutedEventArgs e )
		{
			ViewModel.IsShowSamplesEnabled = !ViewModel.IsShowSamplesEnabled;
		}
	}
}
