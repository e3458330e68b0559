/*
 * A handover form page exposes its displayable content as an untyped object.
 */
namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;

public interface IHandoverFormPage
{
    object Content { get; }
}
