/*
 * Code-behind whose constructor only loads the XAML layout; it defines no properties or handlers
 * of its own.
 */
using System.Windows.Controls;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes;

namespace com.fennozo.CRS.Windows.Views.HandoverProtocol.FormComponents;

/// <summary>
/// Interaction logic for Question.xaml
/// </summary>
public partial class Question : UserControl
{
    public Question()
    {
        InitializeComponent();
    }
}
