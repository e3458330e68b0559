/*
 * Draws a targeting mask over the camera image and feeds the display orientation to the VIN OCR
 * view model. When the control loads with a VinOcrScannerViewModel as its DataContext, two Rx
 * subscriptions start: one rebuilds the mask whenever the Camera image has a non-zero size, the
 * other pushes the screen orientation, converted to a RotateFlipType, into the view model's
 * Orientation. Both subscriptions end on Unloaded. The mask lives in two geometry collections,
 * captureMask for the shaded bands and borderMask for the thin outline, and both are cleared
 * before being refilled.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using com.fennozo.CRS.Windows.ViewModels;
using Microsoft.Win32;
using static System.Reactive.Linq.Observable;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;
using WSizeChangedEventArgs = System.Windows.SizeChangedEventArgs;

namespace com.fennozo.CRS.Windows.Views;

/// <summary>
/// Interaction logic for VinOcrScannerUserControl.xaml
/// </summary>
public partial class VinOcrScannerUserControl : UserControl
{
    public VinOcrScannerUserControl()
    {
        // Set before InitializeComponent, so bindings created from the markup resolve against the
        // control itself unless something later replaces DataContext.
        DataContext = this;
        InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Neither the mask nor the orientation feed starts unless DataContext at load time is a
        // VinOcrScannerViewModel.
        if (DataContext is VinOcrScannerViewModel viewModel)
        {
            InitializeMask(Camera);

            // TakeUntil drops the display-settings handler when the control unloads, so a reload
            // subscribes afresh.
            GetScreenOrientationStream()
                .TakeUntil(this.Events().Unloaded)
                .Subscribe(screenOrientation => { viewModel.Orientation = screenOrientation; });
        }
    }

    private IObservable<RotateFlipType> GetScreenOrientationStream()
    {
        // The current orientation is emitted first; DistinctUntilChanged sits before StartWith, so
        // the first event that matches it can still reach the view model once, while later
        // repeats, such as resolution-only changes, are dropped.
        return FromEventPattern(
                h => SystemEvents.DisplaySettingsChanged += h,
                h => SystemEvents.DisplaySettingsChanged -= h)
            .Select(_ => ToRotateFlipType(SystemInformation.ScreenOrientation))
            .DistinctUntilChanged()
            .StartWith(ToRotateFlipType(SystemInformation.ScreenOrientation));
    }

    private void InitializeMask(Image captureFrame)
    {
        // Each size change of the image yields its actual width and height; StartWith adds the
        // current size so a frame that is already laid out gets its mask at once, and the Where
        // filter skips the zero size it has before layout.
        captureFrame.Events()
            .SizeChanged
            .Select(args =>
            {
                var img = args.Source as Image;
                return (width: img.ActualWidth, height: img.ActualHeight);
            })
            .StartWith((width: captureFrame.ActualWidth, height: captureFrame.ActualHeight))
            .Where(img => img is { width: > 0, height: > 0 })
            .TakeUntil(captureFrame.Events().Unloaded)
            .Subscribe(_ => { ResetMask(); });
    }


    /// <summary>
    /// Maps the screen angle to the matching rotation; any other value falls back to no rotation.
    /// </summary>
    private RotateFlipType ToRotateFlipType(ScreenOrientation orientation)
    {
        return orientation switch
        {
            ScreenOrientation.Angle0 => RotateFlipType.RotateNoneFlipNone,
            ScreenOrientation.Angle90 => RotateFlipType.Rotate90FlipNone,
            ScreenOrientation.Angle180 => RotateFlipType.Rotate180FlipNone,
            ScreenOrientation.Angle270 => RotateFlipType.Rotate270FlipNone,
            _ => RotateFlipType.RotateNoneFlipNone
        };
    }

    /// <summary>
    /// Clearing first keeps repeated size changes from stacking old geometries under the new ones.
    /// </summary>
    private void ResetMask()
    {
        RemoveMask();
        AddMask();
    }

    public void AddMask()
    {
        // Start empty so that, if geometry creation fails, AddLayers adds nothing.
        var overLay = Enumerable.Empty<RectangleGeometry>().ToArray();
        var overLayBorder = Enumerable.Empty<RectangleGeometry>().ToArray();

        if (Camera is not null && Camera.ActualWidth > 0 && Camera.ActualHeight > 0)
        {
            try
            {
                // note: 4 rect geom, top, bottom, left and right, to make the gap looks like a moving window
                RectangleGeometry rectGeom1 =
                    new RectangleGeometry(new Rect(0, 0, Camera.ActualWidth, Camera.ActualHeight / 3));
                // Worked example for a 600x300 image: the top band covers y 0 to 100 and the
                // bottom band y 200 to 300, leaving the middle third open.
                RectangleGeometry rectGeom2 = new RectangleGeometry(new Rect(0,
                    Camera.ActualHeight - Camera.ActualHeight / 3,
                    Camera.ActualWidth,
                    Camera.ActualHeight / 3));
                RectangleGeometry rectGeom3 = new RectangleGeometry(new Rect(0,
                    Camera.ActualHeight / 3,
                    Camera.ActualWidth / 3 / 2,
                    Camera.ActualHeight / 3));
                // Side bands are one sixth of the width each (600/3/2 = 100), at x 0 and x 500, so
                // the open window spans x 100 to 500, y 100 to 200.
                RectangleGeometry rectGeom4 = new RectangleGeometry(new Rect(Camera.ActualWidth - Camera.ActualWidth / 3 / 2,
                    Camera.ActualHeight / 3,
                    Camera.ActualWidth / 3 / 2,
                    Camera.ActualHeight / 3));

                // These four bands go into captureMask.
                overLay = new[] { rectGeom1, rectGeom2, rectGeom3, rectGeom4 };

                // cross follows the cut out shape and make it looks more like a target cross thingy
                RectangleGeometry rectGeom5 = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 / 2,
                    Camera.ActualHeight / 3, Camera.ActualWidth / 3 * 2, 2));
                // Outline bars are 2 units thick, tracing the window's edges; in the 600x300
                // example the top bar starts at (100, 100) and is 400 wide, and this bottom bar
                // sits at y 200 and is 402 wide so it reaches the right bar.
                RectangleGeometry rectGeom6 = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 / 2,
                    Camera.ActualHeight / 3 * 2, Camera.ActualWidth / 3 * 2 + 2,
                    2));
                RectangleGeometry rectGeom7 = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 / 2,
                    Camera.ActualHeight / 3,
                    2,
                    Camera.ActualHeight / 3));
                // Width / 3 * 2.5 equals width minus one sixth (500 for 600), the window's right
                // edge; the extra 2 in height meets the bottom bar.
                RectangleGeometry rectGeom8 = new RectangleGeometry(new Rect(
                    Camera.ActualWidth / 3 * 2.5,
                    Camera.ActualHeight / 3,
                    2,
                    Camera.ActualHeight / 3 + 2));
                // These four bars go into borderMask.
                overLayBorder = new[] { rectGeom5, rectGeom7, rectGeom8, rectGeom6 };
            }
            catch
            {
                // ignored
            }

            // Adding the geometries runs through the mask's Dispatcher so the collections are
            // changed on their UI thread.
            captureMask.Dispatcher.Invoke(() => AddLayers(overLay, overLayBorder));
        }
    }

    private void AddLayers(RectangleGeometry[] overLay, RectangleGeometry[] overLayBorder)
    {
        foreach (var geometry in overLay)
        {
            captureMask.Children.Add(geometry);
        }

        foreach (var geometry in overLayBorder)
        {
            borderMask.Children.Add(geometry);
        }
    }

    /// <summary>
    /// Both collections are cleared on the control's dispatcher, and the null checks let the call
    /// do nothing when the mask elements are absent.
    /// </summary>
    private void RemoveMask()
    {
        try
        {
            Dispatcher.Invoke(() => { borderMask?.Children?.Clear(); });
            Dispatcher.Invoke(() => { captureMask?.Children?.Clear(); });
        }
        catch
        {
            // Happens if camera is stopped.
        }
    }
}
