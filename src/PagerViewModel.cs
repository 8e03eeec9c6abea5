/*
 * Exposes first, previous, next and last page commands for a pager view to bind to. Each command
 * wraps a private handler, and the constructor stores the region manager and event aggregator it
 * receives.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI
{
    public class PagerViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;


        /// <summary>
        /// The commands are built once here and exposed through get-only properties, so bindings
        /// always see the same instances.
        /// </summary>
        public PagerViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._eventAggregator = eventAggregator;
            this._regionManager = regionManager;
            // Created without a canExecute delegate, so Prism treats each command as always
            // executable.
            FirstPageCommand = new DelegateCommand(ViewFirstPage);
            PreviousPageCommand = new DelegateCommand(ViewPreviousPage);
            NextPageCommand = new DelegateCommand(ViewNextPage);
            LastPageCommand = new DelegateCommand(ViewLastPage);

        }

        public DelegateCommand FirstPageCommand { get; }

        public DelegateCommand PreviousPageCommand { get; }

        public DelegateCommand NextPageCommand { get; }

        public DelegateCommand LastPageCommand { get; }


        private void ViewFirstPage()
        {
        }

        private void ViewPreviousPage()
        {
        }

        private void ViewNextPage()
        {
        }

        private void ViewLastPage()
        {
        }
    }
}
