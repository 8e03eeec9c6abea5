/*
 * Shows a message in a modal WPF message box.
 */
using System.Windows;

namespace Pegasus.Client.Core.Infrastructure
{
    public static class MessageBoxWPF
    {
        public static void Show(string message)
        {
            MessageBox.Show(message);
        }
    }
}
