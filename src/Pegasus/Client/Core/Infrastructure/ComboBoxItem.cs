namespace Pegasus.Client.Core.Infrastructure
{
    /// <summary>
    /// A combo box entry: the text shown and the value it stands for.
    /// </summary>
    public class ComboBoxItem<T>
    {
        public string DisplayName { get; set; }

        public T Value { get; set; }
    }
}
