using System.Windows.Controls;

namespace Pegasus.Client.Core.CommonUI
{
    /// <summary>
    /// Interaction logic for TroubleShootItem.xaml
    /// </summary>
    public partial class TroubleShootItem : UserControl
    {
        /// <summary>
        /// Builds the control tree declared in the XAML; the named rectangles exist only after this
        /// call.
        /// </summary>
        public TroubleShootItem()
        {
            InitializeComponent();
        }
    }
}
