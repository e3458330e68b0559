/*
 * A ListView that marks every right mouse button press and release as handled in the tunnelling
 * preview phase, so neither the list nor its items ever react to a right-click.
 */
using System.Windows.Controls;

namespace com.fennozo.CRS.Windows.Controls
{
    public class CrsListView : ListView
    {
        public CrsListView() : base()
        {

            this.PreviewMouseRightButtonUp += (s, e) =>
            {
                e.Handled = true;
            };

            this.PreviewMouseRightButtonDown += (s, e) =>
            {
                e.Handled = true;
            };
        }
    }
}
