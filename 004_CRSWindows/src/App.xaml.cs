/*
 * Boots the WPF desktop client by building a generic host for configuration, dependency injection
 * and NLog and Sentry logging, then decides at startup whether this process should run at all. A
 * named mutex keeps one main instance: a later instance either forwards its URI argument over
 * inter-process communication or brings the existing window forward, then exits. The main instance
 * starts the host and then either runs automatic licence activation and exits with a result code,
 * or shows the main window. Unhandled exceptions from four sources are merged into one stream that
 * is reported to Sentry, logged and shown in a dialog. On exit, the main instance cleans the temp
 * folder, flushes telemetry and stops the host.
 */
using CRS.Fennozo.Resources.Windows;
using com.fennozo.CRS.Windows.Extension;
using com.fennozo.CRSAppConfiguration;
using com.fennozo.CRSGlobals;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using com.fennozo.CRS.Windows.AppSettingsOptions;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.HttpMessageHandlers;
using com.fennozo.CRS.Windows.Routers;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRS.Windows.Services.DataAccessServices.CrsBearerAuthentication;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.DataAccessServices.VehicleSelectionServices;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.GraphicService;
using com.fennozo.CRS.Windows.Services.GraphicService.Interfaces;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using com.fennozo.CRSData.Local;
using System.Threading.Tasks;
using System.Threading;
using Sentry;
using Sentry.Extensions.Logging;
using com.fennozo.CRS.Windows.Views;
using System.Collections.Specialized;
using System.IO;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Threading;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using com.fennozo.CRS.Windows.Models;
using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Models.Preferences;
using com.fennozo.CRS.Windows.Telemetry;

namespace com.fennozo.CRS.Windows
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private readonly IHost _host;
        /// <summary>
        /// Assigned inside configureServices, which runs during host Build in the constructor, and
        /// read again at exit to find the temp file extensions to delete.
        /// </summary>
        private IConfiguration _configuration;
        private readonly ILogger<App> _logger;
        /// <summary>
        /// Loaded once in the constructor; the login-start check compares its DataUpdateMode, so
        /// preference changes made later in the session are not seen by that check.
        /// </summary>
        private readonly CRSPreferences _preferences;

        /// <summary>
        /// Win32 message and show-window values used only by activateOtherWindow to bring an
        /// already running instance to the front.
        /// </summary>
        private const uint WM_SHOWWINDOW = 24u;
        private const int SW_PARENTOPENING = 3;
        private const int SW_RESTORE = 9;
        /// <summary>
        /// Query-string key looked up in the parsed first argument; a non-empty value switches
        /// startup into automatic activation.
        /// </summary>
        private const string LICENCE_CODE = "licencecode";

        /// <summary>
        /// Set by the mutex constructor: true only when this process created the named mutex. It
        /// stays false in a process that shuts down early, so OnExit skips cleanup there.
        /// </summary>
        private bool IsMainProcess;
        /// <summary>
        /// Static so the named mutex stays open for the whole life of the main process; later
        /// launches see it already exists.
        /// </summary>
        private static Mutex _mutex;
        private static readonly string startOnDataUpdateModeScheduledArgName = "/StartOnlyOnDataUpdateModeScheduled";

        [DllImport("user32", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string cls, string win);

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Global access point to the host's container, set in the constructor before any helper
        /// resolves services from it.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; private set; }

        public App()
        {
            // The builder runs the configuration, services and logging callbacks during Build, so
            // configureServices and its assignment of _configuration finish before the constructor
            // continues.
            _host = Host.CreateDefaultBuilder()
                .ConfigureAppConfiguration((context, config) =>
                {
                    // Not optional, so a missing appsettings.json in the application folder makes
                    // Build throw and the app cannot start.
                    config.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: false);
                })
                .ConfigureServices(
                    (context, services) =>
                        configureServices(context.Configuration, services))
                .ConfigureLogging(logging =>
                {
                    logging.AddNLog("nlog.config");
                    logging.AddSentry(o =>
                    {
                        // Trace-level log entries are kept as Sentry breadcrumbs, so the LogTrace
                        // call in LogUnhandledException can travel with a later error event.
                        o.MinimumBreadcrumbLevel = LogLevel.Trace;
                    });
                })
                .Build();

            // Store the provider for access via static property
            ServiceProvider = _host.Services;

            // The order below matters: the logger and preferences must exist before OnStartup, and
            // the exception handlers resolve SentryService, so they are wired only after
            // ServiceProvider is set.
            _logger = ServiceProvider.GetRequiredService<ILogger<App>>();
            _preferences = ServiceProvider.GetRequiredService<ICRSPreferenceService>().Load();
            TelemetryPipeline.Prepare(ServiceProvider);
            ConfigureSentry();
            ConfigureUnHandledExceptionHandlers();
        }

        /// <summary>
        /// See: https://docs.sentry.io/platforms/dotnet/configuration/sampling/
        /// </summary>
        private void ConfigureSentry()
        {
            SentrySdk.Init(options =>
                {
                    // DSN is a placeholder here and left as written.
                    options.Dsn = "https://publickey@o0.ingest.sentry.example/0";
                    options.StackTraceMode = StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100;
                    // A rate of 1 sends every error event and 1.0 traces every transaction; lower
                    // values would drop a matching share at random.
                    options.SampleRate = 1f; // Initial (non startup) error sampling, not performance tracing
                    options.TracesSampleRate = 1.0d; // Initial Performance Auto instrumentation
                    // Events that cannot be sent right away are cached in the app's temp folder
                    // and sent later.
                    options.CacheDirectoryPath = _host.Services.GetRequiredService<IDeviceHelperFunctions>().GetTempFolderPath();
                    options.Environment = Environments.Production;
                    options.RequestBodyCompressionLevel = CompressionLevel.SmallestSize;
                }
            );
        }

        /// <summary>
        /// Turns each unhandled-exception event source into an observable of exceptions, merges
        /// them and subscribes twice: once to report to Sentry and once to log and show a dialog.
        /// </summary>
        private void ConfigureUnHandledExceptionHandlers()
        {
            // The as-cast yields null when the domain-level thrown object is not an Exception,
            // which is why LogUnhandledException and DisplayUnhandledException both handle null.
            var exceptionOccurs = new List<IObservable<Exception>>
            {
                    Observable.FromEventPattern<UnhandledExceptionEventHandler, UnhandledExceptionEventArgs>(
                            handler => AppDomain.CurrentDomain.UnhandledException += handler,
                            handler => AppDomain.CurrentDomain.UnhandledException -= handler)
                        .Select(eventPattern => eventPattern.EventArgs.ExceptionObject as Exception),
                    Observable.FromEventPattern<UnobservedTaskExceptionEventArgs>(
                            handler => TaskScheduler.UnobservedTaskException += handler,
                            handler => TaskScheduler.UnobservedTaskException -= handler)
                        .Select(eventPattern => eventPattern.EventArgs.Exception),
            };

            // The WPF dispatcher sources exist only when an Application instance is current.
            if (Current != null)
            {
                exceptionOccurs.AddRange(
                [
                    Current.Events().DispatcherUnhandledException
                        .Do(ex =>
                        {
                            // Marking the dispatcher exception handled keeps WPF from terminating
                            // the process, so the user sees a dialog instead of a crash.
                            ex.Handled = true;
                        }).Select(eventArgs => eventArgs.Exception),
                    Current.Dispatcher.Events().UnhandledException
                        .Select(eventArgs => eventArgs.Exception),
                ]);
            }

            // FromEventPattern attaches its handler on each subscription, so the two subscriptions
            // below each add their own handler to every event.
            var exceptionSubscription = exceptionOccurs.Merge();
            var sentryEx = ServiceProvider.GetRequiredService<SentryService>();

            // DistinctUntilChanged compares exceptions by reference, so when the same object
            // arrives twice in a row, for example from both dispatcher events, it is reported to
            // Sentry once. Observable.StartAsync starts the LogError call as soon as it is
            // created, and Catch stops a failed report from ending the stream.
            exceptionSubscription
                .DistinctUntilChanged()
                .Select(exception =>
                    Observable.StartAsync(
                            cancellationToken => sentryEx.LogError(exception, cancellationToken))
                        .Catch(Observable.Empty<Unit>())
                )
                .Subscribe();

            // Every exception is logged, but Throttle passes on only the last one of a burst once
            // 250 ms pass without another. For example, three errors 100 ms apart produce one
            // dialog for the third. ObserveOn moves the dialog onto the UI thread.
            exceptionSubscription
                .Do(LogUnhandledException)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Subscribe(DisplayUnhandledException);
        }

        /// <summary>
        /// Registers options, HTTP clients and services in the host container, then stores the
        /// configuration for use at exit.
        /// </summary>
        private void configureServices(IConfiguration configuration, IServiceCollection services)
        {
            var appSettingsSection = configuration.GetSection("AppSettings");
            services
                .Configure<AppSettingsOptions.AppSettings>(appSettingsSection)
                .Configure<AppSettingsOptions.KeyVaultSecretNames>(configuration.GetSection("KeyVaultSecretNames"));

            // Add HTTP Client with Proxy
            services.AddHttpClientWithProxy();
            // This client uses the system proxy but, unlike the clients below, has no auth, header
            // or Sentry handlers and no resilience handler.
            services.AddHttpClient<IHandoverProtocolApiClient, HandoverProtocolApiClient>()
                .UseSystemProxyServer();

            services.AddMemoryCache();
            // Bearer tokens are kept in the memory cache registered above, and transient handler
            // instances let each client pipeline get its own copy.
            services.AddTransient<IBearerTokenCache, BearerTokenCache>();
            services.AddTransient<AuthHeaderHandler>();
            services.AddTransient<DefaultHeadersHandler>();
            services.AddTransient<SentryHttpMessageHandler>();
            services.AddTransient<SentryService>();

            // The authentication client gets only the Sentry handler, not AuthHeaderHandler, so
            // requests for a token do not depend on an existing token.
            services
                .AddHttpClient<ICrsBearerAuthenticationHttpClient, CrsBearerAuthenticationHttpClient>()
                .AddHttpMessageHandler<SentryHttpMessageHandler>()
                .UseSocketsHttpHandler()
                .UseSystemProxyServer()
                .AddStandardResilienceHandler();

            // The configure callback runs each time a client is created, so the base address comes
            // from AppConfiguration.Instance at that moment. The delegating handlers wrap the
            // request in the order they are added, outermost first: auth header, default headers,
            // then Sentry.
            services
                .AddHttpClient<GraphicServiceHttpClient>(httpClient =>
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.Instance.GraphicServiceBaseAddress);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }).AddHttpMessageHandler<AuthHeaderHandler>()
                .AddHttpMessageHandler<DefaultHeadersHandler>()
                .AddHttpMessageHandler<SentryHttpMessageHandler>()
                .UseSocketsHttpHandler()
                .UseSystemProxyServer()
                .AddStandardResilienceHandler();

            services
                .AddHttpClient<VehicleDataAccessServiceHttpClient>(httpClient =>
                {
                    // Same handler chain as the graphic client, but without the JSON Accept
                    // header.
                    httpClient.BaseAddress = new Uri(AppConfiguration.Instance.VehicleAccessServiceBaseAddress);
                })
                .AddHttpMessageHandler<AuthHeaderHandler>()
                .AddHttpMessageHandler<DefaultHeadersHandler>()
                .AddHttpMessageHandler<SentryHttpMessageHandler>()
                .UseSocketsHttpHandler()
                .UseSystemProxyServer()
                .AddStandardResilienceHandler();

            services.AddTransient<ILocalCRSDataAccess, LocalCRSDataAccess>();
            services.AddTransient<IOnlineDataAccesService, OnlineDataAccessService>();
            // The local vehicle data service is a singleton, so one instance and its state are
            // shared by all transient routers that use it.
            services.AddSingleton<ILocalDataAccessService, LocalVehicleDataAccessService>();
            services
                .AddTransient<IDataAccessServiceRouter, DataAccessServiceRouter>();
            services.AddTransient<ILocalGraphicService, LocalGraphicService>();
            services.AddTransient<IRemoteGraphicService, RemoteGraphicService>();
            services.AddTransient<IGraphicServiceRouter, GraphicServiceRouter>();
            services.AddTransient<IAzureConfigurationService, AzureConfigurationService>();
            // Transient in name only: the factory returns the shared TaskPoolScheduler.Default
            // every time.
            services.AddTransient<IScheduler, TaskPoolScheduler>(_ => TaskPoolScheduler.Default);
            services.AddSingleton<IApplicationDispatcher, ApplicationDispatcher>();

            // Further registrations come from the shared Startup class after the ones above.
            global::com.fennozo.CRS.Windows.Startup.ConfigureServices(services);

            TelemetryPipeline.AddCrsTelemetry(services, configuration, TelemetryBuildInfo.Current, null);

            _configuration = configuration;
        }

        /// <summary>
        /// Startup order: login-start gate, then single-instance check, then host start, then
        /// either automatic activation or the main window. The gate runs before the mutex is taken,
        /// so a login start that is rejected never claims the main-instance role.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            // Detection of opening the application from the registry entry (Windows login)
            // With /StartOnlyOnDataUpdateModeScheduled argument
            if (IsStartedFromRegistery(e.Args))
            {
                // Start only if the user has a valid license and the data update mode is scheduled
                if (!(await HasActivatedLicence() && IsInDataUpdateMode(DataUpdateMode.Scheduled)))
                {
                    _logger.LogInformation($"On user login and not in {nameof(DataUpdateMode)}.{DataUpdateMode.Scheduled}. Shutdown application");
                    Shutdown();
                    return;
                }
            }

            // Only the first argument is logged, as it is the only one the later steps read.
            if (e.Args.Any())
                _logger.LogInformation($"App started with argument {e.Args.First()}");
            else
                _logger.LogInformation("App started without arguments");

            // The entry assembly's name is the mutex name, so every launch of the same executable
            // competes for the same mutex.
            var processName = Assembly.GetEntryAssembly().GetName().Name;
            _mutex = new Mutex(initiallyOwned: true, processName, out IsMainProcess);
            if (!IsMainProcess)
            {
                // An argument containing "://" is treated as an activation URI and handed to the
                // running instance; any other second launch just brings the existing window
                // forward.
                if (e.Args.Any() && e.Args.First().Contains("://"))
                {
                    // In case of automatic activation, while the app is already open
                    await _host.Services.GetRequiredService<IInterProcessCommunicationService>().SendMessageToIPCServerAsync(e.Args.First());
                }
                else
                {
                    SwitchToCurrentInstance();
                }
                // A secondary instance shuts down before the host is started.
                Current.Shutdown();
                return;
            }

            await _host.StartAsync();

            // Applies only when no licence code is found in the arguments: the window is shown and
            // network change notifications start. With a code present, the app exits with 0 on
            // success and 1 on failure and never shows a window.
            NameValueCollection nameValueCollection = ParseAutomaticActivationParamsFromArgument(e.Args);
            if (!string.IsNullOrEmpty(nameValueCollection[LICENCE_CODE]))
            {
                var automaticActivationSucceded = await ActivateAutomatically(nameValueCollection);
                Current.Shutdown(exitCode: automaticActivationSucceded ? 0 : 1);
            }
            else
            {
                ServiceProvider.GetRequiredService<MainWindow>().Show();
                ServiceProvider.GetRequiredService<INetworkStatusHelperFunctions>().RegisterForNetworkStatusChangeNotification();
                base.OnStartup(e);
            }
        }

        /// <summary>
        /// True when any argument, in any position, equals the login-start flag exactly.
        /// </summary>
        private static bool IsStartedFromRegistery(string[] args) => args.Contains(startOnDataUpdateModeScheduledArgName);

        private bool IsInDataUpdateMode(DataUpdateMode dataUpdateMode) => _preferences.DataUpdateMode == dataUpdateMode;

        /// <summary>
        /// Reads the stored subscription from the offline XML store and returns true only when a
        /// licence code is present, not blank, and the subscription is in full mode. A valid code
        /// in a non-full subscription gives false.
        /// </summary>
        private async Task<bool> HasActivatedLicence()
        {
            var activationFunctions = ServiceProvider.GetRequiredService<IActivationHelperFunctions>();
            activationFunctions.InitialiseActivationObject(com.fennozo.CRSSubscription.ActivationInformationStoreType.XML, com.fennozo.CRSSubscription.Source.OFFLINE, _preferences);
            await activationFunctions.Activation?.LoadSubscriptionInfo();
            string result = (await activationFunctions.Activation?.GetLicenseCode()).Result;
            return !string.IsNullOrWhiteSpace(result) && activationFunctions.Activation?.SubscriptionInfo?.InFullMode() == true;
        }

        /// <summary>
        /// Runs the activation service with the parsed licence code. A CRSException is logged and
        /// counts as failure, while any other exception type propagates to the caller.
        /// </summary>
        private async Task<bool> ActivateAutomatically(NameValueCollection nameValueCollection)
        {
            var automaticActivationService = _host.Services.GetRequiredService<IAutomaticActivationService>();
            var automaticActivationSucceded = false;
            try
            {
                automaticActivationSucceded = await automaticActivationService.ExecuteAsync(nameValueCollection[LICENCE_CODE], false);
            }
            catch (CRSException crsException)
            {
                _logger.LogInformation($"Exception occured during automatic activating. Error details: {crsException}");
            }

            if (automaticActivationSucceded)
                _logger.LogInformation("Successfully activated automatically");
            else
                _logger.LogInformation("Automatically activation was not successfull, more information can be found in the log");

            return automaticActivationSucceded;
        }

        /// <summary>
        /// When any argument lacks "://", the first argument is parsed as a query string, for
        /// example "licencecode=ABC&amp;x=1" gives licencecode = ABC. A first argument of
        /// "/StartOnlyOnDataUpdateModeScheduled" has no key and value pair, so the licence lookup
        /// stays empty and normal startup follows. No arguments, or only URI arguments, give an
        /// empty collection.
        /// </summary>
        private NameValueCollection ParseAutomaticActivationParamsFromArgument(string[] applicationArguments)
        {
            if (applicationArguments != null && applicationArguments.Any(arg => !arg.Contains("://")))
                return System.Web.HttpUtility.ParseQueryString(applicationArguments.First());

            return new NameValueCollection();
        }

        /// <summary>
        /// Only the main instance cleans temp files and flushes telemetry, with up to 3 seconds for
        /// the flush. Every instance then stops the host with a 5-second limit and disposes it
        /// through the using block.
        /// </summary>
        protected override async void OnExit(ExitEventArgs e)
        {
            if (IsMainProcess)
            {
                removeTemporaryFilesFromTempFolder();
                TelemetryPipeline.Flush(_host.Services, TimeSpan.FromSeconds(3));
            }

            using (_host)
            {
                await _host.StopAsync(TimeSpan.FromSeconds(5));
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Failures while finding or raising the other window are logged and swallowed, so the
        /// second instance still shuts down normally.
        /// </summary>
        public void SwitchToCurrentInstance()
        {
            try
            {
                activateOtherWindow();
            }
            catch (Exception e)
            {
                _host.Services.GetRequiredService<ILogger<App>>().LogError(e, "While trying to switch to the current opened instance an error has occured.");
            }
        }

        private static void activateOtherWindow()
        {
            // The window is found by exact title alone, since the class name is null; if none
            // matches, nothing happens.
            var other = FindWindow(null, "Crash Recovery System");
            if (other != IntPtr.Zero)
            {
                SetForegroundWindow(other);
                // SW_RESTORE brings a minimized window back to its normal size, and the
                // WM_SHOWWINDOW message tells the window it is being shown because its parent is
                // opening.
                _ = ShowWindow(other, SW_RESTORE);
                _ = SendMessage(other, WM_SHOWWINDOW, IntPtr.Zero, (IntPtr)SW_PARENTOPENING);
            }
        }

        /// <summary>
        /// Deletes files in the temp folder whose extension exactly matches a configured entry,
        /// compared with case, including the dot, for example ".tmp". If no ExtensionsToRemove list
        /// is configured, nothing is deleted.
        /// </summary>
        private void removeTemporaryFilesFromTempFolder()
        {
            var deviceFunc = _host.Services.GetService<IDeviceHelperFunctions>();
            var fileSystemService = _host.Services.GetService<IFileSystemService>();
            var pathToTempFolder = deviceFunc.GetTempFolderPath();
            var extensionsToRemove = _configuration.GetSection("AppSettings:ExtensionsToRemove").Get<List<string>>();
            if (extensionsToRemove != null)
            {
                string exceptionMessage = "While trying to clean the temp directory an exception has occured";
                var logger = _host.Services.GetRequiredService<ILogger<App>>();
                try
                {
                    var tempFolder = new DirectoryInfo(pathToTempFolder);
                    foreach (string extension in extensionsToRemove)
                    {
                        // The file list is taken once for each extension, so a file is checked
                        // against every configured extension in turn.
                        foreach (FileInfo tempFileInfo in tempFolder.GetFiles().Where(p => p.Extension == extension).ToArray())
                        {
                            try
                            {
                                // A CRSException is rethrown unless its inner exception is an
                                // IOException whose message mentions ".msi". Those, and all other
                                // exceptions, fall to the next catch, get logged, and the loop
                                // moves on to the next file.
                                fileSystemService.DeleteFile(tempFileInfo.FullName);
                            }
                            catch (CRSException ex) when (!(ex.InnerException is IOException && ex.InnerException.Message.Contains(".msi")))
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                logger.LogError("Deleting {0} files from temp failed, {1}", tempFileInfo.FullName, ex.Message);
                            }
                        }
                    }
                }
                catch (CRSException)
                {
                    // A rethrown CRSException leaves the cleanup method; the other types below are
                    // only logged, so cleanup failures do not stop the exit.
                    throw;
                }
                catch (ArgumentNullException ex)
                {
                    logger.LogError(exceptionMessage, ex.Message);
                }
                catch (SecurityException ex)
                {
                    logger.LogError(exceptionMessage, ex.Message);
                }
                catch (ArgumentException ex)
                {
                    logger.LogError(exceptionMessage, ex.Message);
                }
                catch (PathTooLongException ex)
                {
                    logger.LogError(exceptionMessage, ex.Message);
                }
                catch (DirectoryNotFoundException ex)
                {
                    logger.LogError(exceptionMessage, ex.Message);
                }
                catch (Exception ex)
                {
                    logger.LogError(exceptionMessage, ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the exception once at trace level and once as a structured error entry with
        /// message, type, stack trace and innermost message. A null exception gets a short fixed
        /// entry.
        /// </summary>
        private void LogUnhandledException(Exception ex)
        {
            if (ex != null)
            {
                _logger.LogTrace(ex, ex.Message);
                _logger.LogError(ex, """
                                     ------Begin exception info------

                                     Message: {ExceptionMessage}

                                     Exception type: {ExceptionType}

                                     Callstack: {ExceptionStackTrace}

                                     Inner exception: {BaseExceptionMessage}

                                     ------End exception info------
                                     """, ex.Message, ex.GetType().FullName, ex.StackTrace, ex.GetBaseException().Message);
                return;
            }

            _logger.LogError("An unhandled exception occurred. No context information available.");
        }

        /// <summary>
        /// Picks the dialog text by exception kind: CRSException shows its Description, or the
        /// innermost message when that is null. A host-not-found socket error inside an
        /// HttpRequestException shows the no-internet text. Null shows a generic warning, and
        /// anything else shows its own message and innermost message. Every case offers only an OK
        /// button.
        /// </summary>
        private void DisplayUnhandledException(Exception ex)
        {
            var notificationDialogService = _host.Services.GetRequiredService<INotificationDialogService>();
            switch (ex)
            {
                case CRSException crsException:
                    notificationDialogService.ShowDialog(ex.Message, crsException.Description ?? ex.GetBaseException().Message,
                        okButton: true, denyButton: false, cancelButton: false);
                    break;
                // Only the HostNotFound socket code matches here; other network errors fall
                // through to the default case.
                case HttpRequestException { InnerException: SocketException { SocketErrorCode: SocketError.HostNotFound } }:
                    notificationDialogService.ShowDialog(Resource.CRS_CAMELCASE,
                        $"{Resource.NO_INTERNET_CONNECTION}{Environment.NewLine}{Resource.INTERNET_CONNECTION_IS_REQUIRED}{Environment.NewLine}{Resource.ESTABLISH_INTERNET_CONNECTION}",
                        okButton: true,
                        denyButton: false,
                        cancelButton: false);
                    break;
                case null:
                    notificationDialogService.ShowDialog(Resource.MSG_TITLE_WARNING, Resource.AN_ERROR_OCCURRED, okButton: true, denyButton: false,
                        cancelButton: false);
                    break;
                default:
                    notificationDialogService.ShowDialog(ex.Message, ex.GetBaseException().Message,
                        okButton: true, denyButton: false, cancelButton: false);
                    break;
            }
        }
    }
}
