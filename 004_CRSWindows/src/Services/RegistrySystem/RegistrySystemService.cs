using com.fennozo.CRS.Windows.Models.Exceptions;
using com.fennozo.CRS.Windows.Services.ExceptionManagement.Resources;
using com.fennozo.CRS.Windows.Services.RegistrySystem.Models;

using Microsoft.Win32;
using Microsoft.Extensions.Logging;

namespace com.fennozo.CRS.Windows.Services.RegistrySystem;

/// <inheritdoc cref="IRegistrySystemService"/>
public class RegistrySystemService : IRegistrySystemService
{
    private ILogger _logger;

    #region Errors
    private enum Errors
    {
        WRITELOCALMACHINESUBKEY_REGKEYVAL_NULL_ARG = 49401,
        WRITECURRENTUSERSUBKEY_REGKEYVAL_NULL_ARG = 49402,
        REMOVELOCALMACHINESUBKEY_REGKEYVAL_NULL_ARG = 49403,
        REMOVECURRENTUSERSUBKEY_REGKEYVAL_NULL_ARG = 49404,
        ISINLOCALMACHINEREGISTRY_REGKEYVAL_NULL_ARG = 49405,
        ISINCURRENTUSERREGISTRY_REGKEYVAL_NULL_ARG = 49406,
        OPENLOCALMACHINESUBKEY_REGKEYVAL_NULL_ARG = 49407,
        OPENCURRENTUSERMACHINESUBKEY_REGKEYVAL_NULL_ARG = 49408,
        OPENCURRENTUSERMACHINESUBKEY_ARGUMENT_NULL_EXCEPTION = 49409,
        OPENCURRENTUSERMACHINESUBKEY_OBJECT_DISPOSED_EXCEPTION = 49410,
        OPENCURRENTUSERMACHINESUBKEY_SECURITY_EXCEPTION = 49411,
        OPENCURRENTUSERMACHINESUBKEY_GENERAL_EXCEPTION = 49412,
        WRITECURRENTUSERSUBKEY_GENERAL_EXCEPTION = 49413,
        OPENLOCALMACHINESUBKEY_ARGUMENT_NULL_EXCEPTION = 49414,
        OPENLOCALMACHINESUBKEY_OBJECT_DISPOSED_EXCEPTION = 49415,
        OPENLOCALMACHINESUBKEY_SECURITY_EXCEPTION = 49416,
        OPENLOCALMACHINESUBKEY_GENERAL_EXCEPTION = 49417,
        ISINCURRENTUSERREGISTRY_GENERAL_EXCEPTION = 49418,
        ISINLOCALMACHINEREGISTRY_GENERAL_EXCEPTION = 49419,
        REMOVECURRENTUSERSUBKEY_GENERAL_EXCEPTION = 49420,
        REMOVELOCALMACHINESUBKEY_GENERAL_EXCEPTION = 49421,
        WRITELOCALMACHINESUBKEY_GENERAL_EXCEPTION = 49422,
        WRITECURRENTUSERSUBKEY_REGISTRYKEY_NULL = 49423,
        WRITELOCALMACHINESUBKEY_REGISTRYKEY_NULL = 49424,
        REMOVELOCALMACHINESUBKEY_REGISTRYKEY_NULL = 49425,
        REMOVECURRENTUSERSUBKEY_REGISTRYKEY_NULL = 49426,
        ISINLOCALMACHINEREGISTRY_REGISTRYKEY_NULL = 49427,
        ISINCURRENTUSERREGISTRY_REGISTRYKEY_NULL = 49428,
        CLOSEREGISTRYKEY_REGKEY_NULL_ARG = 49429,
        CLOSEREGISTRYKEY_GENERAL_EXCEPTION = 49430,
        WRITEVALUE_REGISTRYKEY_NULL_ARG = 49431,
        WRITEVALUE_REGISTRYKEYVALUE_NULL_ARG = 49432,
        WRITEVALUE_ARGUMENT_NULL_EXCEPTION = 49433,
        WRITEVALUE_ARGUMENT_EXCEPTION = 49434,
        WRITEVALUE_OBJECT_DISPOSED_EXCEPTION = 49435,
        WRITEVALUE_UNAUTHORIZED_ACCESS_EXCEPTION = 49436,
        WRITEVALUE_SECURITY_EXCEPTION = 49437,
        WRITEVALUE_IO_EXCEPTION = 49438,
        WRITEVALUE_GENERAL_EXCEPTION = 49439,
        REMOVEVALUE_REGISTRYKEY_NULL_ARG = 49440,
        REMOVEVALUE_REGISTRYKEYVALUE_NULL_ARG = 49441,
        REMOVEVALUE_ARGUMENT_EXCEPTION = 49442,
        REMOVEVALUE_OBJECT_DISPOSED_EXCEPTION = 49443,
        REMOVEVALUE_SECURITY_EXCEPTION = 49444,
        REMOVEVALUE_UNAUTHORIZED_ACCESS_EXCEPTION = 49445,
        REMOVEVALUE_GENERAL_EXCEPTION = 49446,
        GETVALUE_REGISTRYKEY_NULL_ARG = 49447,
        GETVALUE_REGISTRYKEYVALUE_NULL_ARG = 49448,
        GETVALUE_OBJECT_DISPOSED_EXCEPTION = 49449,
        GETVALUE_SECURITY_EXCEPTION = 49450,
        GETVALUE_IO_EXCEPTION = 49451,
        GETVALUE_UNAUTHORIZED_ACCESS_EXCEPTION = 49452,
        GETVALUE_GENERAL_EXCEPTION = 49453,
    }
    #endregion Errors

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RegistrySystemService"/> class.
    /// </summary>
    /// <param name="logger">The logger used to log information.</param>
    public RegistrySystemService(ILogger<RegistrySystemService> logger)
    {
        this._logger = logger ?? throw new ArgumentNullException(paramName: nameof(logger));
    }
    #endregion Constructors

    #region Members

    /// <inheritdoc cref="IRegistrySystemService"/>
    public bool WriteLocalMachineSubKey(RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::WriteLocalMachineSubKey");
        this._logger.LogInformation("Write information to local machine registry");

        // Initialize
        RegistryKey? registryKey = default(RegistryKey);
        bool result = false;

        // Validation
        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.WRITELOCALMACHINESUBKEY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        try
        {
            // Logic
            registryKey = this.openLocalMachineSubKey(registryKeyValue.SubKeyName, true);

            // Validation
            if (registryKey == null)
            {
                throw CRSException.Create((int)Errors.WRITELOCALMACHINESUBKEY_REGISTRYKEY_NULL
                    , new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RegistryKey")));
            }

            // Logic
            result = this.writeValue(registryKey, registryKeyValue);
        }
        catch (CRSException)
        {
            // Preserves call stack.
            throw;
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int)Errors.WRITELOCALMACHINESUBKEY_GENERAL_EXCEPTION, exception);
        }
        finally
        {
            if (registryKey != null)
                this.closeRegistryKey(registryKey);
        }

        return result;
    }

    /// <inheritdoc cref="IRegistrySystemService"/>
    public bool WriteCurrentUserSubKey(RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::WriteCurrentUserSubKey");
        this._logger.LogInformation("Write information to current user registry");

        // Initialize
        RegistryKey? registryKey = default(RegistryKey);
        bool result = false;

        // Validation
        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.WRITECURRENTUSERSUBKEY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        try
        {
            // Logic
            registryKey = this.openCurrentUserMachineSubKey(registryKeyValue.SubKeyName, true);

            // Validation
            if (registryKey == null)
            {
                throw CRSException.Create((int)Errors.WRITECURRENTUSERSUBKEY_REGISTRYKEY_NULL
                    , new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RegistryKey")));
            }

            // Logic
            result = this.writeValue(registryKey, registryKeyValue);
        }
        catch (CRSException)
        {
            // Preserves call stack.
            throw;
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int)Errors.WRITECURRENTUSERSUBKEY_GENERAL_EXCEPTION, exception);
        }
        finally
        {
            if (registryKey != null)
                this.closeRegistryKey(registryKey);
        }

        return result;
    }

    /// <inheritdoc cref="IRegistrySystemService"/>
    public bool RemoveLocalMachineSubKey(RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::RemoveLocalMachineSubKey");
        this._logger.LogInformation("Remove information from local machine registry");

        // Initialize
        RegistryKey? registryKey = default(RegistryKey);
        bool result = false;

        // Validation
        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.REMOVELOCALMACHINESUBKEY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        try
        {
            // Logic
            if (this.IsInLocalMachineRegistry(registryKeyValue))
            {
                registryKey = this.openLocalMachineSubKey(registryKeyValue.SubKeyName, true);

                // Validation
                if (registryKey == null)
                {
                    throw CRSException.Create((int)Errors.REMOVELOCALMACHINESUBKEY_REGISTRYKEY_NULL
                        , new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RegistryKey")));
                }

                // Logic
                result = this.removeValue(registryKey, registryKeyValue);
            }
        }
        catch (CRSException)
        {
            // Preserves call stack.
            throw;
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int)Errors.REMOVELOCALMACHINESUBKEY_GENERAL_EXCEPTION, exception);
        }
        finally
        {
            if (registryKey != null)
                this.closeRegistryKey(registryKey);
        }

        return result;
    }

    /// <inheritdoc cref="IRegistrySystemService"/>
    public bool RemoveCurrentUserSubKey(RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::RemoveCurrentUserSubKey");
        this._logger.LogInformation("Remove information from current user registry");

        // Initialize
        RegistryKey? registryKey = default(RegistryKey);
        bool result = false;

        // Validation
        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.REMOVECURRENTUSERSUBKEY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        try
        {
            // Logic
            if (this.IsInCurrentUserRegistry(registryKeyValue))
            {
                registryKey = this.openCurrentUserMachineSubKey(registryKeyValue.SubKeyName, true);

                // Validation
                if (registryKey == null)
                {
                    throw CRSException.Create((int)Errors.REMOVECURRENTUSERSUBKEY_REGISTRYKEY_NULL
                        , new NullReferenceException(string.Format(ExceptionStrings.NULL_REFERENCE_DEFAULT, "RegistryKey")));
                }

                // Logic
                result = this.removeValue(registryKey, registryKeyValue);
            }
        }
        catch (CRSException)
        {
            // Preserves call stack.
            throw;
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int)Errors.REMOVECURRENTUSERSUBKEY_GENERAL_EXCEPTION, exception);
        }
        finally
        {
            if (registryKey != null)
                this.closeRegistryKey(registryKey);
        }

        return result;
    }

    /// <inheritdoc cref="IRegistrySystemService"/>
    public bool IsInLocalMachineRegistry(RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::IsInLocalMachineRegistry");
        this._logger.LogInformation("Check if the information can be found in the local machine registry");

        // Initialize
        RegistryKey? registryKey = default(RegistryKey);
        string? result = string.Empty;
        bool foundInfo = false;

        // Validation
        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.ISINLOCALMACHINEREGISTRY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        try
        {
            // Logic
            registryKey = this.openLocalMachineSubKey(registryKeyValue.SubKeyName, false);

            // Validation
            if (registryKey == null)
            {
                return foundInfo;
            }

            // Logic
            result = getValue(registryKey, registryKeyValue);

            if (!string.IsNullOrWhiteSpace(result))
                foundInfo = true;
        }
        catch (CRSException)
        {
            // Preserves call stack.
            throw;
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int)Errors.ISINLOCALMACHINEREGISTRY_GENERAL_EXCEPTION, exception);
        }
        finally
        {
            if (registryKey != null)
                this.closeRegistryKey(registryKey);
        }

        this._logger.LogInformation($"Information found: {foundInfo}");
        return foundInfo;
    }

    /// <inheritdoc cref="IRegistrySystemService"/>
    public bool IsInCurrentUserRegistry(RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::IsInCurrentUserRegistry");
        this._logger.LogInformation("Check if the information can be found in the current user registry");

        // Initialize
        RegistryKey? registryKey = default(RegistryKey);
        string? result = string.Empty;
        bool foundInfo = false;

        // Validation
        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.ISINCURRENTUSERREGISTRY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        try
        {
            // Logic
            registryKey = this.openCurrentUserMachineSubKey(registryKeyValue.SubKeyName, true);

            // Validation
            if (registryKey == null)
            {
                return foundInfo;
            }

            // Logic
            result = getValue(registryKey, registryKeyValue);

            if (!string.IsNullOrWhiteSpace(result))
                foundInfo = true;
        }
        catch (CRSException)
        {
            // Preserves call stack.
            throw;
        }
        catch (Exception exception)
        {
            throw CRSException.Create((int)Errors.ISINCURRENTUSERREGISTRY_GENERAL_EXCEPTION, exception);
        }
        finally
        {
            if (registryKey != null)
                this.closeRegistryKey(registryKey);
        }

        this._logger.LogInformation($"Information found: {foundInfo}");
        return foundInfo;
    }
    #endregion Members

    #region Private methods

    /// <summary>
    /// Internal method used to open a subkey of the local machine registry hive
    /// and return a <see cref="RegistryKey"/>.
    /// </summary>
    /// <param name="name">Name of the subkey that will contain the registry key.</param>
    /// <param name="writable"><c>true</c> if you need write access for the key, otherwise <c>false</c>.</param>
    /// <returns>The RegistryKey requested or <c>null</c> if the operation failed.</returns>
    private RegistryKey? openLocalMachineSubKey(string name, bool writable)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::openLocalMachineSubKey");
        this._logger.LogInformation("Open local machine subkey");

        // Validation
        if (string.IsNullOrWhiteSpace(name))
            throw CRSException.Create((int)Errors.OPENLOCALMACHINESUBKEY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(name)));

        // Initialize
        RegistryKey? result = default(RegistryKey?);

        try
        {
            // Logic
            result = Registry.LocalMachine.OpenSubKey(name: name, writable: writable);

            this._logger.LogInformation("Registry key successfully opened");
        }
        catch (ArgumentNullException ae)
        {
            throw CRSException.Create((int)Errors.OPENLOCALMACHINESUBKEY_ARGUMENT_NULL_EXCEPTION, ae);
        }
        catch (ObjectDisposedException oe)
        {
            throw CRSException.Create((int)Errors.OPENLOCALMACHINESUBKEY_OBJECT_DISPOSED_EXCEPTION, oe);
        }
        catch (System.Security.SecurityException se)
        {
            throw CRSException.Create((int)Errors.OPENLOCALMACHINESUBKEY_SECURITY_EXCEPTION, se);
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.OPENLOCALMACHINESUBKEY_GENERAL_EXCEPTION, e);
        }

        return result;
    }

    /// <summary>
    /// Internal method used to open a subkey (of a registry hive retrieved from the
    /// root of the current user's registry tree that the caller's virtual registry store 
    /// exposes for that user) and return a <see cref="RegistryKey"/>.
    /// </summary>
    /// <param name="name">Name of the subkey that will contain the registry key.</param>
    /// <param name="writable"><c>true</c> if you need write access for the key, otherwise <c>false</c>.</param>
    /// <returns>The RegistryKey requested or <c>null</c> if the operation failed.</returns>
    private RegistryKey? openCurrentUserMachineSubKey(string name, bool writable)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::openCurrentUserMachineSubKey");
        this._logger.LogInformation("Open current user subkey");

        // Validation
        if (string.IsNullOrWhiteSpace(name))
            throw CRSException.Create((int)Errors.OPENCURRENTUSERMACHINESUBKEY_REGKEYVAL_NULL_ARG, new ArgumentNullException(paramName: nameof(name)));

        // Initialize
        RegistryKey? result = default(RegistryKey?);

        try
        {
            // Logic
            result = Registry.CurrentUser.OpenSubKey(name: name, writable: writable);

            this._logger.LogInformation("Registry key successfully opened");
        }
        catch (ArgumentNullException ae)
        {
            throw CRSException.Create((int)Errors.OPENCURRENTUSERMACHINESUBKEY_ARGUMENT_NULL_EXCEPTION, ae);
        }
        catch (ObjectDisposedException oe)
        {
            throw CRSException.Create((int)Errors.OPENCURRENTUSERMACHINESUBKEY_OBJECT_DISPOSED_EXCEPTION, oe);
        }
        catch (System.Security.SecurityException se)
        {
            throw CRSException.Create((int)Errors.OPENCURRENTUSERMACHINESUBKEY_SECURITY_EXCEPTION, se);
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.OPENCURRENTUSERMACHINESUBKEY_GENERAL_EXCEPTION, e);
        }

        return result;
    }

    /// <summary>
    /// Internal method used to close a given registry key. 
    /// Writes to the register will only be saved after the key has been closed.
    /// </summary>
    /// <remarks>
    /// Closing a registry key is important, because it ensures that any writes 
    /// made to the register are flushed to disk if needed and that system resources 
    /// are freed. Although registry keys are released during garbage collection, 
    /// writes to the register may not be flushed to disk if the <see cref="RegistryKey.Close()"/> 
    /// method is not called.
    /// </remarks>
    /// <param name="registryKey">The <see cref="RegistryKey"/> that needs to be closed.</param>
    private void closeRegistryKey(RegistryKey? registryKey)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::closeRegistryKey");
        this._logger.LogInformation("Close registry key");

        // Validation
        if (registryKey == null)
            throw CRSException.Create((int)Errors.CLOSEREGISTRYKEY_REGKEY_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKey)));

        try
        {
            // Logic
            registryKey.Close();
            registryKey.Dispose();
            
            this._logger.LogInformation("Registry key closed");
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.CLOSEREGISTRYKEY_GENERAL_EXCEPTION, e);
        }
    }

    /// <summary>
    /// Internal method used to write a given key pair and value to a given registry hive.
    /// The key will either be created if it doesn't exists or overwritten if it does.
    /// </summary>
    /// <param name="registryKey">The <see cref="RegistryKey"/> containing the values.</param>
    /// <param name="registryKeyValue">The <see cref="RegistryKeyValue"/> to write onto the register.</param>
    /// <returns><c>true</c> if the write was successful, otherwise <c>false</c>.</returns>
    private bool writeValue(RegistryKey? registryKey, RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::writeValue");
        this._logger.LogInformation("Write value");
        
        // Validation
        if (registryKey == null)
            throw CRSException.Create((int)Errors.WRITEVALUE_REGISTRYKEY_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKey)));

        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.WRITEVALUE_REGISTRYKEYVALUE_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        // Initialize
        bool result = false;

        try
        {
            // Logic
            registryKey.SetValue(registryKeyValue.Key, registryKeyValue.Value);

            result = true;
            this._logger.LogInformation("Value successfully written");
        }
        catch (ArgumentNullException ae)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_ARGUMENT_NULL_EXCEPTION, ae);
        }
        catch (ArgumentException ae)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_ARGUMENT_EXCEPTION, ae);
        }
        catch (ObjectDisposedException oe)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_OBJECT_DISPOSED_EXCEPTION, oe);
        }
        catch (UnauthorizedAccessException uae)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_UNAUTHORIZED_ACCESS_EXCEPTION, uae);
        }
        catch (System.Security.SecurityException se)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_SECURITY_EXCEPTION, se);
        }
        catch (System.IO.IOException ie)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_IO_EXCEPTION, ie);
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.WRITEVALUE_GENERAL_EXCEPTION, e);
        }

        return result;
    }

    /// <summary>
    /// Internal method used to remove a key from the register.
    /// </summary>
    /// <param name="registryKey">The <see cref="RegistryKey"/> containing the values.</param>
    /// <param name="registryKeyValue">The <see cref="RegistryKeyValue"/> to remove from the register.</param>
    /// <returns><c>true</c> if the removal was successful, otherwise <c>false</c>.</returns>
    private bool removeValue(RegistryKey? registryKey, RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::removeValue");
        this._logger.LogInformation("Remove value");
        
        // Validation
        if (registryKey == null)
            throw CRSException.Create((int)Errors.REMOVEVALUE_REGISTRYKEY_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKey)));

        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.REMOVEVALUE_REGISTRYKEYVALUE_NULL_ARG, new ArgumentNullException(paramName: nameof(registryKeyValue)));

        // Initialize
        bool result = false;

        try
        {
            // Logic
            registryKey.DeleteValue(registryKeyValue.Key);

            result = true;
            this._logger.LogInformation("Value successfully removed");
        }
        catch (ArgumentException ae)
        {
            throw CRSException.Create((int)Errors.REMOVEVALUE_ARGUMENT_EXCEPTION, ae);
        }
        catch (ObjectDisposedException oe)
        {
            throw CRSException.Create((int)Errors.REMOVEVALUE_OBJECT_DISPOSED_EXCEPTION, oe);
        }
        catch (System.Security.SecurityException se)
        {
            throw CRSException.Create((int)Errors.REMOVEVALUE_SECURITY_EXCEPTION, se);
        }
        catch (UnauthorizedAccessException uae)
        {
            throw CRSException.Create((int)Errors.REMOVEVALUE_UNAUTHORIZED_ACCESS_EXCEPTION, uae);
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.REMOVEVALUE_GENERAL_EXCEPTION, e);
        }

        return result;
    }

    /// <summary>
    /// Internal method used to get the value of a specified key from the registry.
    /// </summary>
    /// <param name="registryKey">The <see cref="RegistryKey"/> containing the values.</param>
    /// <param name="registryKeyValue">The <see cref="RegistryKeyValue"/> containing the key.</param>
    /// <returns>The value of the key, otherwise <c>null</c> if nothing was found.</returns>
    private string? getValue(RegistryKey? registryKey, RegistryKeyValue registryKeyValue)
    {
        // Trace log info.
        this._logger.LogTrace("Executing RegistrySystemService::getValue");
        this._logger.LogInformation("Get value");
        
        // Validation
        if (registryKey == null)
            throw CRSException.Create((int)Errors.GETVALUE_REGISTRYKEY_NULL_ARG, new ArgumentNullException(nameof(registryKey)));

        if (registryKeyValue == null)
            throw CRSException.Create((int)Errors.GETVALUE_REGISTRYKEYVALUE_NULL_ARG, new ArgumentNullException(nameof(registryKeyValue)));

        // Initialize
        string? result = string.Empty;

        try
        {
            // Logic
            result = registryKey.GetValue(registryKeyValue.Key)?.ToString();

            this._logger.LogInformation("Retrieved value");
        }
        catch (ObjectDisposedException oe)
        {
            throw CRSException.Create((int)Errors.GETVALUE_OBJECT_DISPOSED_EXCEPTION, oe);
        }
        catch (System.Security.SecurityException se)
        {
            throw CRSException.Create((int)Errors.GETVALUE_SECURITY_EXCEPTION, se);
        }
        catch (System.IO.IOException ie)
        {
            throw CRSException.Create((int)Errors.GETVALUE_IO_EXCEPTION, ie);
        }
        catch (UnauthorizedAccessException uae)
        {
            throw CRSException.Create((int)Errors.GETVALUE_UNAUTHORIZED_ACCESS_EXCEPTION, uae);
        }
        catch (Exception e)
        {
            throw CRSException.Create((int)Errors.GETVALUE_GENERAL_EXCEPTION, e);
        }
        return result;
    }
    #endregion Private methods
}
