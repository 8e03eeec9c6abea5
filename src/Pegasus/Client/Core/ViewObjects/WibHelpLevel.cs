namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A help topic: HelpTitle is a resource key until the selection dialog localises it;
    /// HelpPath is the local HTML file the topic opens.
    /// </summary>
    public class WibHelpLevel
    {
        public string HelpTitle { get; set; }

        public string HelpPath { get; set; }
    }
}
