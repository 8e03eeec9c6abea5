namespace Pegasus.Client.Core.CommonUI
{
    /// <summary>
    /// Represents PageContent UI type.
    /// </summary>
    public enum PageContentType
    {
        /// <summary>
        /// Plot
        /// </summary>
        Plot = 0,

        /// <summary>
        /// Table
        /// </summary>
        Table = 1,

        /// <summary>
        /// TableWithHeader
        /// </summary>
        TableWithHeader = 2,

        /// <summary>
        /// Info
        /// </summary>
        Info = 3,

        /// <summary>
        /// Signature
        /// </summary>
        Signature = 4,

        /// <summary>
        /// SignatureWithResult
        /// </summary>
        SignatureWithResult = 5

    }
}
