using System.Windows;
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Controls.Buttons
{
    /// <summary>
    /// Clear button to be used for clearing the content of a text box. 
    /// </summary>
    public partial class ClearButton : Button
    {
      
        /// <summary>
        /// Only loads the markup. Clearing a text box is wired up outside this constructor.
        /// </summary>
        public ClearButton()
        {
            this.InitializeComponent();
        }
        
       
    }
}
