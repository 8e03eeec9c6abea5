namespace Pegasus.Client.Core.Resources.Localization
{
    /// <summary>
    /// Keys of XAML resources that views declare and view models look up with FindResource.
    /// </summary>
    public static class ResourceStrings
    {
        public const string IcGeneralInfoGrid = nameof(IcGeneralInfoGrid);
        public const string IcResultDataGrid = nameof(IcResultDataGrid);
    }
}
