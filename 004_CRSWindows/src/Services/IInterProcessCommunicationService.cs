using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services
{
    public interface IInterProcessCommunicationService
    {
        Task SendMessageToIPCServerAsync(string message);
        /// <summary>
        /// Starts only when activated; calling again replaces the running server.
        /// </summary>
        Task StartIPCServerAsync();
        void StopIPCServer();
    }
}
