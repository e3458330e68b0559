/*
 * Carries a reference object and optional arguments; both are set only by the constructor.
 */
namespace com.fennozo.CRS.Windows.Models
{
    public class PopToPreviousView
    {
        public PopToPreviousView(object refer, object args = null)
        {
            Refer = refer;
            Args = args;
        }

        public object Refer { get; private set; }

        public object Args { get; }
    }
}
