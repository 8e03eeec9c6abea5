/*
 * Code-behind for a header control that exposes a bindable PreviousPage string, defaulting to a
 * fixed dashboard view name when the hosting XAML sets none.
 */
using System.Windows;
using System.Windows.Controls;
using Pegasus.Client.Core.Infrastructure;

namespace Pegasus.Client.Core.CommonUI.Header
{
    /// <summary>
    /// Interaction logic for HeaderTemplateView.xaml
    /// </summary>
    public partial class HeaderTemplateView : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind or style it; the metadata supplies
        /// the default.
        /// </summary>
        public static readonly DependencyProperty PreviousPageProperty =
            DependencyProperty.Register("PreviousPage", typeof(string), typeof(HeaderTemplateView), new PropertyMetadata((@"PegasusDashboardView")));

        public HeaderTemplateView()
        {
            InitializeComponent();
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
