/*
 * Abstract base for a chain of update-list handlers. Each handler holds the shared services and
 * the data passed down the chain, and forwards its work to Successor. Before it calls a
 * successor's HandleAsync, a handler copies what it has produced onto the successor's properties:
 * RawContent, UpdateListDoc, FilteredUpdateList and InLiteEdition. SetSuccessor links the chain,
 * and this has to happen before the first handler runs.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using com.fennozo.CRS.Windows.HelperFunctions;
using com.fennozo.CRS.Windows.Models.Updates;
using com.fennozo.CRS.Windows.Services.DataAccessServices.DataAccess;
using com.fennozo.CRS.Windows.Services.FileSystem;
using com.fennozo.CRS.Windows.Services.UpdateManagement.Models;
using com.fennozo.CRSSubscription;
using System;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.UpdateManagement.Handlers
{
  public abstract class UpdateListHandler : IUpdateListHandler
  {
    public IActivationHelperFunctions ActivationHelperFunctions { get; private set; }
    public ILogger ALogger { get; set; }
    public IFileSystemService FileSystemService { get; set; }
    public IUpdateListHandler Successor { get; set; }
    public IDeviceHelperFunctions DeviceHelperFunctions { get; private set; }
    public ICRSPreferenceService PreferenceService { get; private set; }
    public ILocalDataAccessService DataAccessService { get; set; }
    /// <summary>
    /// Update-list XML text carried between handlers; the preceding handler sets it, not this
    /// class.
    /// </summary>
    public string RawContent { get; set; }
    public UpdateListDoc UpdateListDoc { get; set; }
    public bool InLiteEdition { get; set; }
    /// <summary>
    /// Vehicle entries after filtering and sorting, handed on to a later handler in the chain.
    /// </summary>
    public IEnumerable<vehicle_info> FilteredUpdateList { get; set; }

    /// <summary>
    /// Every dependency is required; a null argument throws ArgumentNullException during
    /// construction.
    /// </summary>
    public UpdateListHandler(ILogger<IUpdateListHandler> logger, IDeviceHelperFunctions deviceHelperFunctions, IActivationHelperFunctions activationHelperFunctions, ICRSPreferenceService preferenceService, IFileSystemService fileSystemService, ILocalDataAccessService dataAccessService)
    {
      ALogger = logger ?? throw new ArgumentNullException(nameof(logger));
      FileSystemService = fileSystemService ?? throw new ArgumentNullException(nameof(fileSystemService));
      ActivationHelperFunctions = activationHelperFunctions ?? throw new ArgumentNullException(nameof(activationHelperFunctions));
      DeviceHelperFunctions = deviceHelperFunctions ?? throw new ArgumentNullException(nameof(deviceHelperFunctions));
      PreferenceService = preferenceService ?? throw new ArgumentNullException(nameof(preferenceService));
      DataAccessService = dataAccessService ?? throw new ArgumentNullException(nameof(dataAccessService));
    }

    public virtual void SetSuccessor(IUpdateListHandler updateListHandler)
    {
      Successor = updateListHandler;
    }

    public abstract Task<IUpdateListResult> HandleAsync(string databaseVersion);
  }
}
