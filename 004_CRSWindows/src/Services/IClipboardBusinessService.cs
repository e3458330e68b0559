/*
 * Business service that copies text to the clipboard and pastes text back from it.
 */
namespace com.fennozo.CRS.Windows.Services
{
    public interface IClipboardBusinessService : IBusinessService
    {
        void Copy(string textToCopy);

        string Paste();
    }
}
