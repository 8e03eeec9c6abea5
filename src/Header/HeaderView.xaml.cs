/*
 * Code-behind for the header control: it registers Title and PreviousPage dependency properties so
 * hosting XAML can set or bind them, and the CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using Pegasus.Client.Core.Infrastructure;

namespace Pegasus.Client.Core.CommonUI.Header
{
    /// <summary>
    /// Interaction logic for HeaderView.xaml
    /// </summary>
    public partial class HeaderView : UserControl
    {
        /// <summary>
        /// Shows the literal text Title until a value is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(HeaderView), new PropertyMetadata(@"Title"));

        /// <summary>
        /// Defaults to the dashboard name from GlobalSettings, read once when this class is first
        /// initialized.
        /// </summary>
        public static readonly DependencyProperty PreviousPageProperty =
            DependencyProperty.Register("PreviousPage", typeof(string), typeof(HeaderView), new PropertyMetadata((GlobalSettings.DashboardName)));

        public HeaderView()
        {
            InitializeComponent();
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public string PreviousPage
        {
            get
            {
                return (string)GetValue(PreviousPageProperty);
            }
            set
            {
                SetValue(PreviousPageProperty, value);
            }
        }
    }
}
