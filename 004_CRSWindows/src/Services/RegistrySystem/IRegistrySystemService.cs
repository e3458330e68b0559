namespace com.fennozo.CRS.Windows.Services.RegistrySystem;

/// <summary>
/// Reads and writes values of the local machine and current user registry.
/// </summary>
public interface IRegistrySystemService
{
}
