namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A result-grid column the user can show or hide.
    /// </summary>
    public class DynamicColumn
    {
        public string ColumnName { get; set; }

        public bool IsChecked { get; set; }
    }
}
