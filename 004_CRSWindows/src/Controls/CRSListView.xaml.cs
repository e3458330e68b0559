using System.Windows.Controls;
using System.Windows.Markup;

namespace com.fennozo.CRS.Windows.Controls
{
    /// <summary>
    /// This control is present so that future changes are eaisier to implement if they are do in one place and not multiple.
    /// </summary>
    
    public partial class ListView : System.Windows.Controls.ListView
    {
        /// <summary>
        /// The type name matches WPF's ListView, so inside this namespace ListView resolves to this
        /// class.
        /// </summary>
        public ListView()
        {
        }
    }
}
