/*
 * Adds a bindable subtitle to the shared header view model, passing every service straight to the
 * base class, which handles the connection icon, navigation, exit and the About dialog.
 */
using NanoDropOne.Clients.Core.Interfaces.Security;
using Prism.Events;
using Prism.Regions;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Client.Core.Messaging;

namespace Pegasus.Client.Core.CommonUI.Header
{
    public class HeaderTemplateViewModel : HeaderViewModel
    {
        private string _subTitle;

        public HeaderTemplateViewModel(IRegionManager regionManager, ISecurityService securityService,
                                       IEventAggregator eventAggregator,
                                       IFileDialogService dialogService,
                                       IDispatcherService dispatcherService,
                                       IInstrumentConfigClient instrumentConfigClient) 
            : base(regionManager, securityService,  eventAggregator, dialogService, dispatcherService, instrumentConfigClient)
        {
        }

        /// <summary>
        /// Raises change notification on every set, even for an unchanged value, naming the
        /// property by string, so a rename must update that string too.
        /// </summary>
        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                _subTitle = value;
                RaisePropertyChanged("SubTitle");
            }
        }

      
    }
}
