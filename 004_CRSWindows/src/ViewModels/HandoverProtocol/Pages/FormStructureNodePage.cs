/*
 * Wraps a form structure node as a handover form page, exposing the node given at construction as
 * Content.
 */
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes;

namespace com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;

public class FormStructureNodePage: IHandoverFormPage
{
    public FormStructureNodePage(FormStructureNode node)
    {
        Content = node;
    }
    public object Content { get; }
}
