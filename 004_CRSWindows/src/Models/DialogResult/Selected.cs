namespace com.fennozo.CRS.Windows.Models.DialogResult
{
    /// <summary>
    /// The user selected an item of the message box
    /// </summary>
    public class Selected<T> : IDialogResult
    {
        public Selected(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
