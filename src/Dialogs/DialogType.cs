namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    /// <summary>
    /// Dialog type.
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// Ok
        /// </summary>
        Ok,

        /// <summary>
        /// OkCancel
        /// </summary>
        OkCancel,

        /// <summary>
        /// Null
        /// </summary>
        Null = 9
    }
}
