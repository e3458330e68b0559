using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.HandoverProtocol
{
    public interface IHandoverProtocolService
    {
        ObservableCollection<FormRootNode> Forms { get; }

        Task SyncForms();

        Task SubmitForm(FormRootNode form, IEnumerable<RecipientSubmitModel> recipients, string notes,
            IEnumerable<byte[]> pictures);

        Task<IEnumerable<HandoverStatus>> GetSubmittedHandoverStatuses();
    }
}
