/*
 * Hosts About content in a user control whose bindings resolve against the AboutViewModel passed
 * to the constructor.
 */
using Pegasus.Client.Core.CommonUI.About;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI.Help
{
    /// <summary>
    /// Interaction logic for AboutBoxUserControlView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class AboutBoxUserControlView : UserControl
    {
        public AboutBoxUserControlView(AboutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
