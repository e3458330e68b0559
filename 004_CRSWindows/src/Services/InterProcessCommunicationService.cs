/*
 * Lets one process hand a URL to a running instance over a Windows named pipe. StartIPCServerAsync
 * runs a background task whose loop creates a single-instance, message-mode pipe with an access
 * rule for the current user. That loop waits for a client, reads one line and passes it to
 * HandleMessageAsync, which brings the application forward and either processes the URI or shows
 * an error dialog. SendMessageToIPCServerAsync is the client: it connects with a 10-second timeout
 * and writes one line. Both sides act only when a licence code is loaded, and both name the pipe
 * CRS_PIPE_ plus the activation ID code, so they meet only when both report the same ID code.
 */
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Services.Dialog.NotificationDialog.Interface;
using com.fennozo.CRSGlobals.Constants;
using com.fennozo.CRSSubscription;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace com.fennozo.CRS.Windows.Services
{
    public class InterProcessCommunicationService : IInterProcessCommunicationService
    {
        /// <summary>
        /// Codes attached to log entries. Each method has its own range, so a logged number
        /// identifies both the method and the kind of exception.
        /// </summary>
        private enum Errors
        {
            STARTNAMEDPIPESERVERASYNC_ARG_NULL_EXCEPTION = 51301,
            STARTNAMEDPIPESERVERASYNC_ARG_OUT_OF_RANGE_EXCEPTION = 51302,
            STARTNAMEDPIPESERVERASYNC_ARG_EXCEPTION = 51303,
            STARTNAMEDPIPESERVERASYNC_PLATFORM_NOT_SUPPORTED_EXCEPTION = 51304,
            STARTNAMEDPIPESERVERASYNC_NOT_SUPPORTED_EXCEPTION = 51305,
            STARTNAMEDPIPESERVERASYNC_IO_EXCEPTION = 51306,
            STARTNAMEDPIPESERVERASYNC_GENERAL_EXCEPTION = 51307,

            HANDLEINCOMMINGCONNECTIONSASYNC_ARG_NULL_EXCEPTION = 51308,
            HANDLEINCOMMINGCONNECTIONSASYNC_ARG_EXCEPTION = 51309,
            HANDLEINCOMMINGCONNECTIONSASYNC_OUT_OF_MEMORY_EXCEPTION = 51310,
            HANDLEINCOMMINGCONNECTIONSASYNC_IO_EXCEPTION = 51311,
            HANDLEINCOMMINGCONNECTIONSASYNC_GENERAL_EXCEPTION = 51312,

            SENDTOICPSERVER_ARG_NULL_EXCEPTION = 51313,
            SENDTOICPSERVER_ARG_OUT_OF_RANGE_EXCEPTION = 51314,
            SENDTOICPSERVER_ARG_EXCEPTION = 51315,
            SENDTOICPSERVER_INVALID_OPERATION_EXCEPTION = 51316,
            SENDTOICPSERVER_GENERAL_EXCEPTION = 51317,
            SENDTOICPSERVER_TIME_OUT_EXCEPTION = 51318,

            SENDMESSAGE_ARG_NULL_EXCEPTION = 51319,
            SENDMESSAGE_ARG_EXCEPTION = 51320,
            SENDMESSAGE_IO_EXCEPTION = 51321,
            SENDMESSAGE_GENERAL_EXCEPTION = 51322
        }

        /// <summary>
        /// Static so every instance sees the one running server; StartIPCServerAsync checks it to
        /// stop a previous server before starting another.
        /// </summary>
        private static Task _ipcServerTask;
        /// <summary>
        /// Replaced on every start because a cancelled source cannot be reused; StopIPCServer needs
        /// it set, which holds once a server has been started.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource;

        private const string PIPE_NAME_PREFIX = "CRS_PIPE";
        /// <summary>
        /// Consecutive failed passes allowed before the server loop gives up and shows the restart
        /// warning.
        /// </summary>
        private static readonly int MAX_ERROR_COUNT = 5;
        /// <summary>
        /// Client connect timeout in milliseconds, 10 seconds.
        /// </summary>
        private static readonly int CONNECT_TIMEOUT = 10000;

        private readonly ILogger<InterProcessCommunicationService> _logger;
        private readonly IStartupUriService _startupUriService;
        private readonly INotificationDialogService _notificationDialogService;
        private readonly IActivationHelperFunctions _activationHelperFunctions;
        private readonly ICRSPreferenceService _preferenceService;

        /// <summary>
        /// Pipe for the current pass. It is created anew each time round the loop and released by
        /// DisposePipeServer, either in the loop's finally block or from StopIPCServer.
        /// </summary>
        private NamedPipeServerStream _pipeServer;

        public InterProcessCommunicationService(ILogger<InterProcessCommunicationService> logger, IStartupUriService startupUriService, INotificationDialogService notificationDialogService, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService preferenceService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _startupUriService = startupUriService ?? throw new ArgumentNullException(nameof(startupUriService));
            _notificationDialogService = notificationDialogService ?? throw new ArgumentNullException(nameof(notificationDialogService));
            _activationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
            _preferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
        }

        /// <summary>
        /// Sends nothing when no licence code is loaded. Every failure is logged and swallowed,
        /// including a connect timeout when no server is waiting, so the caller cannot tell whether
        /// the message arrived.
        /// </summary>
        public async Task SendMessageToIPCServerAsync(string message)
        {
            if (await IsFullyActivatedAsync())
            {
                try
                {
                    string pipename = await GetPipeNameAsync();

                    // "." means the local machine; Out pairs with the server's In direction.
                    using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipename, PipeDirection.Out))
                    {
                        _logger.LogInformation("SendMessageToIPCServerAsync: Attempting to connect to pipe...");
                        // Throws TimeoutException once CONNECT_TIMEOUT passes without a server
                        // instance accepting the connection.
                        pipeClient.Connect(CONNECT_TIMEOUT);
                        _logger.LogInformation("SendMessageToIPCServerAsync: Connected to pipe.");

                        SendMessageToPipeStream(message, pipeClient);

                        _logger.LogInformation("SendMessageToIPCServerAsync: Closing pipe.");
                        pipeClient.Close();
                    }
                }
                catch (TimeoutException exception)
                {
                    _logger.LogError(exception, $"{nameof(SendMessageToIPCServerAsync)}: Connect time out", (int)Errors.SENDTOICPSERVER_TIME_OUT_EXCEPTION);
                }
                catch (ArgumentNullException exception)
                {
                    _logger.LogError(exception, $"{nameof(SendMessageToIPCServerAsync)}", (int)Errors.SENDTOICPSERVER_ARG_NULL_EXCEPTION);
                }
                catch (ArgumentOutOfRangeException exception)
                {
                    _logger.LogError(exception, $"{nameof(SendMessageToIPCServerAsync)}", (int)Errors.SENDTOICPSERVER_ARG_OUT_OF_RANGE_EXCEPTION);
                }
                catch (ArgumentException exception)
                {
                    // ArgumentNullException and ArgumentOutOfRangeException derive from
                    // ArgumentException, so they must be caught above this handler to keep their
                    // own codes.
                    _logger.LogError(exception, $"{nameof(SendMessageToIPCServerAsync)}", (int)Errors.SENDTOICPSERVER_ARG_EXCEPTION);
                }
                catch (InvalidOperationException exception)
                {
                    _logger.LogError(exception, $"{nameof(SendMessageToIPCServerAsync)}", (int)Errors.SENDTOICPSERVER_INVALID_OPERATION_EXCEPTION);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, $"{nameof(SendMessageToIPCServerAsync)}", (int)Errors.SENDTOICPSERVER_GENERAL_EXCEPTION);
                }
            }
        }

        /// <summary>
        /// Writes the message plus a newline, which the server's ReadLine treats as the end of the
        /// message. AutoFlush sends the line at once, and disposing the StreamWriter also closes
        /// pipeClient. Write errors are logged here and not rethrown, so the caller's handlers
        /// never see them.
        /// </summary>
        private void SendMessageToPipeStream(string message, NamedPipeClientStream pipeClient)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(pipeClient))
                {
                    sw.AutoFlush = true;

                    _logger.LogInformation($"{nameof(SendMessageToPipeStream)}: Writing: '{message}' to main process");
                    sw.WriteLine(message);
                }
            }
            catch (ArgumentNullException exception)
            {
                _logger.LogError(exception, $"{nameof(SendMessageToPipeStream)}", (int)Errors.SENDMESSAGE_ARG_NULL_EXCEPTION);
            }
            catch (ArgumentException exception)
            {
                _logger.LogError(exception, $"{nameof(SendMessageToPipeStream)}", (int)Errors.SENDMESSAGE_ARG_EXCEPTION);
            }
            catch (IOException exception)
            {
                _logger.LogError(exception, $"{nameof(SendMessageToPipeStream)}", (int)Errors.SENDMESSAGE_IO_EXCEPTION);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"{nameof(SendMessageToPipeStream)}", (int)Errors.SENDMESSAGE_GENERAL_EXCEPTION);
            }
        }

        /// <summary>
        /// Stops any server recorded in the static fields first, then starts a new one only if a
        /// licence code is loaded.
        /// </summary>
        public async Task StartIPCServerAsync()
        {
            // New activation instance will call this so it needs to cancel the old server thread
            if (_ipcServerTask is not null)
            {
                StopIPCServer();
            }
            // Must be activated to start the server
            if (await IsFullyActivatedAsync())
            {
                _cancellationTokenSource = new CancellationTokenSource();
                // A cold Task whose delegate blocks on StartNamedPipeServerAsync through
                // GetResult, so the loop's exceptions are thrown here and logged instead of being
                // left in an unobserved task. The token passed to the constructor only stops the
                // task from starting if it is already cancelled.
                _ipcServerTask = new Task(() =>
                {
                    try
                    {
                        StartNamedPipeServerAsync(_cancellationTokenSource.Token).GetAwaiter().GetResult();
                    }
                    catch (ThreadAbortException)
                    {
                        _logger.LogInformation("IPC server aborted");
                    }
                    catch (Exception exception)
                    {
                        _logger.LogError(exception, $"{nameof(StartIPCServerAsync)}", (int)Errors.STARTNAMEDPIPESERVERASYNC_GENERAL_EXCEPTION);
                    }
                }, _cancellationTokenSource.Token);

                // Not awaited; this method returns once the task is started while the loop keeps
                // running.
                _ipcServerTask.Start();
            }
        }

        /// <summary>
        /// Cancelling the token makes WaitForConnectionAsync throw OperationCanceledException,
        /// which ends the loop. Task.Dispose throws for an unfinished task, hence the IsCompleted
        /// check; an unfinished task is simply released by clearing the field. Requires both static
        /// fields to be set.
        /// </summary>
        public void StopIPCServer()
        {
            _cancellationTokenSource.Cancel();
            DisposePipeServer();
            if (_ipcServerTask.IsCompleted)
            {
                _ipcServerTask.Dispose();
            }
            _ipcServerTask = null;
        }

        /// <summary>
        /// Disconnects a connected client before disposing, then clears the field so later calls
        /// from the loop's finally or from StopIPCServer do nothing.
        /// </summary>
        private void DisposePipeServer()
        {
            if (_pipeServer != null)
            {
                if (_pipeServer.IsConnected)
                {
                    _pipeServer.Disconnect();
                }

                _pipeServer.Dispose();
                _pipeServer = null;
            }
        }

        /// <summary>
        /// Reinitialises the shared activation object from the XML store in offline mode with
        /// freshly loaded preferences, then loads its subscription info; HandleMessageAsync later
        /// reads the product from that info.
        /// </summary>
        private async Task LoadActivationAsync()
        {
            var preferences = _preferenceService.Load();
            _activationHelperFunctions.InitialiseActivationObject(ActivationInformationStoreType.XML, Source.OFFLINE, preferences);
            await _activationHelperFunctions.Activation.LoadSubscriptionInfo();
        }

        /// <summary>
        /// Reloads activation on every call, so the answer reflects stored state at call time; any
        /// non-blank licence code counts as activated.
        /// </summary>
        private async Task<bool> IsFullyActivatedAsync()
        {
            await LoadActivationAsync();

            var isLicenseCodePresent = (await _activationHelperFunctions.Activation.GetLicenseCode()).Result;

            return !string.IsNullOrWhiteSpace(isLicenseCodePresent);
        }

        /// <summary>
        /// Serves one client per pass: create the pipe, wait, read one line, dispose. Every pass
        /// sets errorNumber, from the handler on success or from the matching catch. Non-zero
        /// values raise errorCount and zero resets it, so fail, fail, success, fail leaves the
        /// count at 1 and only five failures in a row end the loop.
        /// </summary>
        private async Task StartNamedPipeServerAsync(CancellationToken cancellationToken)
        {
            // Error handling
            int errorNumber = 0;
            int errorCount = 0;

            _logger.LogInformation($"{nameof(StartNamedPipeServerAsync)}: Started IPC Server");
            // Computed once, so the name stays fixed for the whole loop even if the ID code
            // changes later.
            string pipeName = await GetPipeNameAsync();

            // Keep the pipe server running as long as errors aren't continual(could result on a infinite loop)
            // or until the pipeserver has been cancelled
            while (errorCount < MAX_ERROR_COUNT && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    PipeSecurity pipeSecurity = GetPipeSecurity();
                    // With a maximum of one instance, creating a second server under this name
                    // fails while this one exists. Asynchronous lets the wait below honour the
                    // cancellation token.
                    _pipeServer = NamedPipeServerStreamAcl.Create(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 0, 0, pipeSecurity);

                    // Wait for a connection
                    _logger.LogInformation($"{nameof(StartNamedPipeServerAsync)}: Waiting for client connection...");
                    // Cancellation makes this throw OperationCanceledException, caught below.
                    await _pipeServer.WaitForConnectionAsync(cancellationToken);
                    _logger.LogInformation($"{nameof(StartNamedPipeServerAsync)}: Client connected.");
                    errorNumber = await HandleIncommingConnectionsAsync(_pipeServer);
                }
                catch (OperationCanceledException)
                {
                    // The finally block still disposes the pipe, and returning here skips the
                    // warning dialog, so a requested stop is not reported as a failure.
                    return;
                }
                catch (ArgumentNullException exception)
                {
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_ARG_NULL_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                catch (ArgumentOutOfRangeException exception)
                {
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_ARG_OUT_OF_RANGE_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                catch (ArgumentException exception)
                {
                    // Caught after its two subclasses, so only other argument errors land here.
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_ARG_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                catch (PlatformNotSupportedException exception)
                {
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_PLATFORM_NOT_SUPPORTED_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                catch (NotSupportedException exception)
                {
                    // PlatformNotSupportedException is a NotSupportedException, so it has to be
                    // handled first, above.
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_NOT_SUPPORTED_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                catch (IOException exception)
                {
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_IO_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                catch (Exception exception)
                {
                    errorNumber = (int)Errors.STARTNAMEDPIPESERVERASYNC_GENERAL_EXCEPTION;
                    _logger.LogError(exception, $"{nameof(StartNamedPipeServerAsync)}", errorNumber);
                }
                finally
                {
                    try
                    {
                        _logger.LogInformation($"{nameof(DisposePipeServer)}");
                        // Disposing on every pass frees the single allowed instance so the next
                        // Create can succeed. Its own try keeps a disposal error from escaping the
                        // loop and stopping the server.
                        DisposePipeServer();
                    }
                    catch (Exception exception)
                    {
                        _logger.LogError(exception, exception.Message);
                    }
                }

                if (errorNumber != 0)
                {
                    // There was an error so increment the consecutive error count variable
                    errorCount++;
                }
                else
                {
                    // No error so reset it
                    errorCount = 0;
                }
            }

            // Inform the user that the server has crashed multiple times in a row and restart of CRS needed
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Runs through the dispatcher because this code runs on the background task, not
                // the UI thread. It is reached whenever the loop ends without the cancellation
                // return, as after MAX_ERROR_COUNT consecutive failures.
                _notificationDialogService.ShowDialog(global::CRS.Fennozo.Resources.Windows.Resource.MSG_TITLE_WARNING, global::CRS.Fennozo.Resources.Windows.Resource.URL_START_CURRENTLY_NOT_AVAILABLE + Environment.NewLine + global::CRS.Fennozo.Resources.Windows.Resource.RESTART_CRS, true, false, true, false);
            });
        }

        /// <summary>
        /// Adds one Allow rule for ReadWrite to the current user's SID. The WindowsIdentity is
        /// disposed once its SecurityIdentifier has been read.
        /// </summary>
        private PipeSecurity GetPipeSecurity()
        {
            var pipeSecurity = new PipeSecurity();

            // Allow only the user running this process to read and write to this pipe
            SecurityIdentifier identity;
            using (var currentIdentity = WindowsIdentity.GetCurrent())
            {
                identity = currentIdentity.User;
            }

            pipeSecurity.SetAccessRule(new System.IO.Pipes.PipeAccessRule(identity, PipeAccessRights.ReadWrite, AccessControlType.Allow));

            return pipeSecurity;
        }

        /// <summary>
        /// Reads a single newline-terminated line, and disposing the StreamReader also closes the
        /// pipe stream. A read failure is logged and its code returned, but HandleMessageAsync
        /// still runs with the message left empty; success returns 0.
        /// </summary>
        private async Task<int> HandleIncommingConnectionsAsync(NamedPipeServerStream pipeServer)
        {
            int error = 0;

            string message = string.Empty;
            try
            {
                using (var reader = new StreamReader(pipeServer))
                {
                    // ReadLine returns null if the client closes before sending a line.
                    message = reader.ReadLine();
                    _logger.LogInformation($"{nameof(HandleIncommingConnectionsAsync)}: Received: '{message}'");
                }
            }
            catch (ArgumentNullException exception)
            {
                error = (int)Errors.HANDLEINCOMMINGCONNECTIONSASYNC_ARG_NULL_EXCEPTION;
                _logger.LogError(exception, $"{nameof(HandleIncommingConnectionsAsync)}", error);
            }
            catch (ArgumentException exception)
            {
                error = (int)Errors.HANDLEINCOMMINGCONNECTIONSASYNC_ARG_EXCEPTION;
                _logger.LogError(exception, $"{nameof(HandleIncommingConnectionsAsync)}", error);
            }
            catch (OutOfMemoryException exception)
            {
                error = (int)Errors.HANDLEINCOMMINGCONNECTIONSASYNC_OUT_OF_MEMORY_EXCEPTION;
                _logger.LogError(exception, $"{nameof(HandleIncommingConnectionsAsync)}", error);
            }
            catch (IOException exception)
            {
                error = (int)Errors.HANDLEINCOMMINGCONNECTIONSASYNC_IO_EXCEPTION;
                _logger.LogError(exception, $"{nameof(HandleIncommingConnectionsAsync)}", error);
            }
            catch (Exception exception)
            {
                error = (int)Errors.HANDLEINCOMMINGCONNECTIONSASYNC_GENERAL_EXCEPTION;
                _logger.LogError(exception, $"{nameof(HandleIncommingConnectionsAsync)}", error);
            }

            await HandleMessageAsync(message);

            return error;
        }

        /// <summary>
        /// Messages that fail UrlChecks.IsValidHttpUrl are dropped without a log entry. A valid URL
        /// first brings the window forward. ValidateStartupUri then checks it against the product
        /// from the subscription info loaded during the activation check, and the URI is either
        /// processed or its errorMessage is shown.
        /// </summary>
        private async Task HandleMessageAsync(string message)
        {
            string errorMessage = string.Empty;

            // at the moment this will always have a URI
            if (UrlChecks.IsValidHttpUrl(message))
            {
                // Bring CRS to the front
                UIVisibilityHelperFunctions.BringApplicationToForeGround();

                // Use StartupUri functions to decide process of URI
                if (StartupUri.ValidateStartupUri(message, out errorMessage, _activationHelperFunctions.Activation.SubscriptionInfo.Product))
                {
                    await _startupUriService.ProcessStartUpUriAsync(new Uri(message));
                }
                else
                {
                    // Popup message displaying error since request was declined
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Shown through the dispatcher because this handler runs on the server
                        // task.
                        _notificationDialogService.ShowDialog(
                           global::CRS.Fennozo.Resources.Windows.Resource.ERROR_INFORMATION,
                           errorMessage + Environment.NewLine + global::CRS.Fennozo.Resources.Windows.Resource.CONTACT_SYS_ADMIN_IF_ERROR_PERSISTS,
                           false, true, true, false);
                    });
                }
            }
        }

        /// <summary>
        /// Client and server both derive the name here, so a message reaches a server only when
        /// GetIdCode returns the same value in both processes; an ID code X gives "CRS_PIPE_X".
        /// </summary>
        private async Task<string> GetPipeNameAsync()
        {
            // Add the ID Code to make it unique as there could be more than one instance of the application Product.
            var idCode = (await _activationHelperFunctions.Activation.GetIdCode()).Result;
            var pipeName = $"{PIPE_NAME_PREFIX}_{idCode}";

            _logger.LogInformation($"{nameof(GetPipeNameAsync)}: Pipename = '{pipeName}'");

            return pipeName;
        }
    }
}
