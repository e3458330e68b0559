/*
 * Tracks the display's rotation and pushes it into the view model as a RotateFlipType. On load, a
 * stream seeded with the current orientation, and read again on each display-settings change,
 * feeds the view model until the control unloads.
 */
using com.fennozo.CRS.Windows.ViewModels;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace com.fennozo.CRS.Windows.Views
{
	/// <summary>
	/// Interaction logic for BarCodeScannerUserControl.xaml
	/// </summary>
	public partial class BarCodeScannerUserControl : System.Windows.Controls.UserControl
	{
		public BarCodeScannerUserControl()
		{
			// DataContext is set to the control before InitializeComponent, so any DataContext the
			// markup assigns replaces it. The load handler only proceeds if the final DataContext
			// is a BarCodeScannerViewModel.
			DataContext = this;
			InitializeComponent();
		}

		private IObservable<RotateFlipType> GetScreenOrientationStream()
		{
			// StartWith emits the current orientation at once. DistinctUntilChanged compares only
			// values from display-settings events, so later events that leave the orientation
			// unchanged are dropped.
			return Observable.FromEventPattern<EventHandler, EventArgs>(
				handler => SystemEvents.DisplaySettingsChanged += handler,
				handler => SystemEvents.DisplaySettingsChanged -= handler
			)
			.Select(_ => ToRotateFlipType(SystemInformation.ScreenOrientation))
			.DistinctUntilChanged()
			.StartWith(ToRotateFlipType(SystemInformation.ScreenOrientation));
		}

		/// <summary>
		/// Maps each ScreenOrientation to the rotation of the same angle; any other value falls
		/// back to no rotation.
		/// </summary>
		private RotateFlipType ToRotateFlipType(ScreenOrientation orientation)
		{
			switch (orientation)
			{
				case ScreenOrientation.Angle0:
					return RotateFlipType.RotateNoneFlipNone; // 0 degrees
				case ScreenOrientation.Angle90:
					return RotateFlipType.Rotate90FlipNone; // 90 degrees
				case ScreenOrientation.Angle180:
					return RotateFlipType.Rotate180FlipNone; // 180 degrees
				case ScreenOrientation.Angle270:
					return RotateFlipType.Rotate270FlipNone; // 270 degrees
				default:
					return RotateFlipType.RotateNoneFlipNone; // 0 degrees
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			var viewModel = DataContext as BarCodeScannerViewModel;
			// Without a BarCodeScannerViewModel the handler returns, and orientation is never
			// tracked.
			if (viewModel is null)
			{
				return;
			}
			// TakeUntil ends the subscription on the first Unloaded event, which also removes the
			// handler from the static SystemEvents. A later Loaded starts a fresh subscription.
			GetScreenOrientationStream()
				.TakeUntil(this.Events().Unloaded)
				.Subscribe(screenOrientation =>
				{
					viewModel.Orientation = screenOrientation;
				});
		}
	}
}
