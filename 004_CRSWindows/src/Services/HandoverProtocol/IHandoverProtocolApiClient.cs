using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.Services.HandoverProtocol
{
    public interface IHandoverProtocolApiClient
    {
        Task<IEnumerable<FormRootNode>> GetForms(string licenseCode);

        Task SubmitForm(string licenseCode, FormRootNode form, IEnumerable<RecipientSubmitModel> recipients,
            string notes, IEnumerable<byte[]> pictures);

        Task<IEnumerable<HandoverStatus>> GetSubmittedHandoverStatuses(string licenseCode);
    }
}
