/*
 * Draws a framing mask over the camera image and keeps the view model's Orientation in step with
 * the screen. On Loaded, when the DataContext is an OCRViewModel, one subscription rebuilds the
 * mask each time the Camera image gets a non-zero size, and another pushes the screen rotation
 * into the view model; both end on Unloaded. Each rebuild clears both geometry groups, captureMask
 * and borderMask, and adds fresh rectangles computed from the current size.
 */
using com.fennozo.CRS.Windows.ViewModels;
using System;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using ReactiveUI;
using System.Reactive;
using System.Windows.Forms;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;

namespace com.fennozo.CRS.Windows.Views
{
    public partial class OCRUserControl : UserControl
    {
        #region Constructors

        public OCRUserControl()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methods - Event handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext;

            if (vm is OCRViewModel viewModel)
            {
                this.InitializeMask(this.Camera);

                this.GetScreenOrientationStream()
                    .TakeUntil(this.Events().Unloaded)
                    .Subscribe(screenOrientation => viewModel.Orientation = screenOrientation);
            }
        }


        /// <summary>
        /// Emits the current screen rotation at once, then a new value on each display settings
        /// change that actually alters the rotation; the static SystemEvents handler is removed
        /// again when the subscription ends.
        /// </summary>
        private IObservable<System.Drawing.RotateFlipType> GetScreenOrientationStream()
        {
            return Observable
                .FromEventPattern<EventHandler, EventArgs>(h =>
                {
                    SystemEvents.DisplaySettingsChanged += h;
                },
                    h =>
                    {
                        SystemEvents.DisplaySettingsChanged -= h;
                    }
                )
                .Select(_ => ToRotateFlipType(SystemInformation.ScreenOrientation))
                .DistinctUntilChanged()
                .StartWith(ToRotateFlipType(SystemInformation.ScreenOrientation));
        }

        #endregion Methods - Event handlers

        #region Methods

        private void InitializeMask(Image captureFrame)
        {
            // The current size is emitted at once so the mask appears if the image is already laid
            // out, zero sizes are dropped, and every accepted size rebuilds the mask until the
            // image unloads.
            captureFrame.Events().SizeChanged
                .Select(args =>
                {
                    var image = (args.Source as Image);
                    return (image.ActualWidth, image.ActualHeight);
                })
                .StartWith((captureFrame.ActualWidth, captureFrame.ActualHeight))
                .Where(img => img.ActualWidth > 0 && img.ActualHeight > 0)
                .TakeUntil(captureFrame.Events().Unloaded)
                .Subscribe(_ =>
                {
                    ResetMask();
                });
        }

        /// <summary>
        /// Maps each screen angle to the matching rotation, and any other value falls back to no
        /// rotation.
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

        #endregion Methods
        /// <summary>
        /// Clearing before adding keeps old rectangles from piling up in the geometry groups on
        /// every resize.
        /// </summary>
        private void ResetMask()
        {
            RemoveMask();
            AddMask();
        }
        public void AddMask()
        {

            // Both arrays start empty, so if building the rectangles throws, the loops below add
            // nothing.
            RectangleGeometry[] overLay = Enumerable.Empty<RectangleGeometry>().ToArray();
            RectangleGeometry[] overLayBorder = Enumerable.Empty<RectangleGeometry>().ToArray();
            if (Camera != null && Camera.ActualWidth > 0 && Camera.ActualHeight > 0)
            {
                try
                {

                    // The four mask rectangles cover everything except a middle window one third
                    // of the height tall and two thirds of the width wide; for a 600x300 image
                    // they are top (0,0,600,100), bottom (0,200,600,100), left (0,100,100,100) and
                    // right (500,100,100,100), leaving x 100..500 by y 100..200 open.
                    var rMask_top = new RectangleGeometry(new Rect(0, 0, Camera.ActualWidth, Camera.ActualHeight / 3));
                    var rMask_bottom = new RectangleGeometry(new Rect(0, Camera.ActualHeight - Camera.ActualHeight / 3, Camera.ActualWidth, Camera.ActualHeight / 3));
                    var rMask_left = new RectangleGeometry(new Rect(0, Camera.ActualHeight / 3, Camera.ActualWidth / 3 / 2, Camera.ActualHeight / 3));
                    var rMask_right = new RectangleGeometry(new Rect(Camera.ActualWidth - (Camera.ActualWidth / 3 / 2), Camera.ActualHeight / 3, (Camera.ActualWidth / 3) / 2, Camera.ActualHeight / 3));

                    overLay = new System.Windows.Media.RectangleGeometry[] {
                                    rMask_top,
                                    rMask_bottom,
                                    rMask_left,
                                    rMask_right,
                                };


                    // Two-pixel lines trace the edge of that open window; for 600x300 they sit at
                    // y=100 and y=200 starting from x=100, and at x=100 and x=500, since
                    // width/3*2.5 equals width minus width/6.
                    var horizontalLineTop = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 / 2, Camera.ActualHeight / 3, (Camera.ActualWidth / 3) * 2, 2));
                    var horizontalLineBottom = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 / 2, (Camera.ActualHeight / 3) * 2, (Camera.ActualWidth / 3) * 2 + 2, 2));
                    var verticalLineLeft = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 / 2, Camera.ActualHeight / 3, 2, Camera.ActualHeight / 3));
                    var verticalLineRight = new RectangleGeometry(new Rect(Camera.ActualWidth / 3 * 2.5, Camera.ActualHeight / 3, 2, Camera.ActualHeight / 3 + 2));

                    overLayBorder = new System.Windows.Media.RectangleGeometry[] {
                                    horizontalLineTop,
                                    verticalLineLeft,
                                    verticalLineRight,
                                    horizontalLineBottom
                                };


                }
                catch { }

                // The geometries are added through the mask's dispatcher so that the groups are
                // changed on their UI thread.
                captureMask.Dispatcher.Invoke(() =>
                {
                    foreach (var geometry in overLay)
                    {
                        captureMask.Children.Add(geometry);
                    }
                    foreach (var geometry in overLayBorder)
                    {
                        borderMask.Children.Add(geometry);
                    }
                });
            }

        }

        /// <summary>
        /// Clears both geometry groups on the UI thread; any exception is swallowed, so a failed
        /// clear does not stop AddMask from running.
        /// </summary>
        private void RemoveMask()
        {
            try
            {
                //Execute in UI Thread
                this.Dispatcher.Invoke(() =>
                {
                    borderMask?.Children?.Clear();
                });

                this.Dispatcher.Invoke(() =>
                {
                    captureMask?.Children?.Clear();
                });
            }
            catch { }


        }
    }
}
