/*
 * Hosts a WebView2 browser that shows the view model's SVG graphic. The view model's
 * LoadingCommand runs only after three things have happened: the browser has loaded, the WebView2
 * environment has been set up, and the page's initial visual state has been sized. Resizes of the
 * container are throttled and forwarded to the view model. Navigations to "action" URIs and to the
 * reset-viewport address are intercepted. All subscriptions share one CompositeDisposable, which
 * is released on the first Unloaded.
 */
using com.fennozo.CRS.Windows.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Views
{
    /// <summary>
    /// Interaction logic for VehicleGraphicUserControl.xaml
    /// </summary>
    public partial class VehicleGraphicUserControl : UserControl
    {
        public VehicleGraphicUserControl()
        {
            InitializeComponent();

            // The XAML must supply a VehicleGraphicViewModel. The null-forgiving cast would
            // otherwise fail only later, at first use.
            var dataContext = (this.DataContext as VehicleGraphicViewModel)!;
            CompositeDisposable disposables = new CompositeDisposable();

            // FromAsync is cold, so the WebView2 setup starts only when CombineLatest subscribes
            // below.
            IObservable<System.Reactive.Unit> initViewObservable = Observable.FromAsync(() => InitializeWebViewAsync(dataContext));
            IObservable<System.Reactive.Unit> initGraphicPageVisualStateObservable = InitGraphicPageVisualStateAsync();

            // CombineLatest emits only after all three sources have produced a value. Any later
            // browser Loaded event before disposal runs LoadingCommand again.
            Observable.CombineLatest(
                WebBrowser.Events().Loaded,
                initGraphicPageVisualStateObservable,
                initViewObservable,
                (webBrowserLoaded, sizeChangeResult, _) => System.Reactive.Unit.Default)
            .Subscribe(_ =>
            {
                dataContext.LoadingCommand.Execute(null);
            }).DisposeWith(disposables);


            Observable.FromEventPattern<CoreWebView2NavigationStartingEventArgs>(
                         h => WebBrowser.NavigationStarting += h,
                         h => WebBrowser.NavigationStarting -= h)
                .Subscribe(evnt => CRSWebBrowser_NavigationStarting(evnt.Sender, evnt.EventArgs))
                .DisposeWith(disposables);


            // Throttle waits for 250 ms of quiet, so a drag that fires ten SizeChanged events
            // sends only the final size. The size check skips the call while the control is
            // collapsed. Switch cancels the token of any resize call still running when a newer
            // size arrives.
            var sizeChangedObservable = BrowserContainer.Events()
                .SizeChanged
                .Throttle(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler) // Avoid rapid-fire triggers
                .Select(args => (args.NewSize.Width, args.NewSize.Height)) // Extract relevant dimensions
                .ObserveOn(RxApp.MainThreadScheduler) // Ensure execution on UI thread
                .Where(_ => this.ActualHeight > 0 && this.ActualWidth > 0)
                .Select(dimensions => Observable.FromAsync(token => dataContext.OnGraphicResizeAsync(dimensions.Width, dimensions.Height, token)))
                .Switch();

            // Subscribe only once after the user control is loaded
            this.Events().Loaded
                .Take(1) // Ensure only the first Loaded event is processed
                .Subscribe(_ =>
                {
                    // Subscribing here defers resize handling until the first Loaded event.
                    sizeChangedObservable.Subscribe().DisposeWith(disposables);
                });

            // skipInitial is true, so only later SvgSource changes set the browser source. A null
            // value clears it, and any other value must be an absolute URI string.
            dataContext.ObservableForProperty(vm => vm.SvgSource, false, true)
                       .ObserveOn(RxApp.MainThreadScheduler)
                       .Subscribe(svgUri => WebBrowser.Source = svgUri.Value != null ? new Uri(svgUri.Value) : null)
                       .DisposeWith(disposables);

            // Because the constructor runs once, nothing is resubscribed if the control is loaded
            // again after this disposal.
            this.Events().Unloaded.Take(1).Subscribe(_ =>
            {
                disposables.Dispose();
            });
        }
		
		/// <summary>
		/// Creates a WebView2 environment whose user data folder comes from the view model, then
		/// binds it to the control. The Settings calls must come after EnsureCoreWebView2Async,
		/// because CoreWebView2 does not exist until that call completes.
		/// </summary>
		private async Task InitializeWebViewAsync( VehicleGraphicViewModel dataContext)
		{
			// Minimal WebView2 environment options for better performance
			var envOptions = new CoreWebView2EnvironmentOptions
			{
				ExclusiveUserDataFolderAccess = true,
				ScrollBarStyle = CoreWebView2ScrollbarStyle.FluentOverlay,
				AreBrowserExtensionsEnabled = false
			};

			var environment = await CoreWebView2Environment.CreateAsync(
				browserExecutableFolder: null, 
				userDataFolder: dataContext.WebViewUserDataFolderPath,
				options: envOptions);

			// 3. Initialize the WebView2 control
			await WebBrowser.EnsureCoreWebView2Async(environment);

			// 4. Configure runtime settings for better performance
			WebBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
			WebBrowser.CoreWebView2.Settings.AreDevToolsEnabled = false;
			WebBrowser.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
			WebBrowser.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
		}

		private void CRSWebBrowser_NavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // An "action" URI is handed whole to ExternalActionCommand. Its navigation is
            // cancelled so the browser never tries to load the made-up scheme.
            Uri uri = new Uri(e.Uri);
            if (uri.Scheme == "action")
            {
                if (this.DataContext is VehicleGraphicViewModel vm)
                {
                    vm.ExternalActionCommand.Execute(uri);
                }
                e.Cancel = true;
            }

            // A navigation to this exact host and path acts as a command to reset the zoom, not as
            // a page load.
            if (uri.Host == "www.app-host.example" && uri.PathAndQuery == "/resetviewport")
            {
                CRSWebView2_ResetViewport();
                e.Cancel = true;
            }

        }

        private void CRSWebView2_ResetViewport()
        {
            try
            {
                if (this.WebBrowser is not null)
                {
                    // A ZoomFactor of 1 returns the view to 100 % zoom.
                    this.WebBrowser.ZoomFactor = 1;
                }
            }
            catch (Exception exception)
            {
                // A failure is only logged, so a reset that cannot be applied does not break the
                // navigation handler.
                App.ServiceProvider.GetService<ILogger<VehicleGraphicUserControl>>()
                    .LogError(exception, "CRSWebView2_ResetViewport:: Exception during reset of viewport!");
            }
        }

        private IObservable<System.Reactive.Unit> InitGraphicPageVisualStateAsync()
        {
            // Takes the container's size at the browser's first Loaded event and passes it to the
            // view model's initialization. The result is cold and runs once CombineLatest
            // subscribes.
            return this.WebBrowser.Events().Loaded
                                .Take(1) // Ensure this runs only once
                                .Select(_ => (this.BrowserContainer.ActualWidth, this.BrowserContainer.ActualHeight))
                                .ObserveOn(RxApp.MainThreadScheduler) // Ensure UI updates on the main thread
                                .SelectMany(dimensions => Observable.FromAsync(() =>
                                    (this.DataContext as VehicleGraphicViewModel)!
                                        .InitGraphicPageVisualStateAsync(dimensions.ActualWidth, dimensions.ActualHeight)));
        }

    }
}
