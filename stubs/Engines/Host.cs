// Stand-in for the application that hosts the library: container, event aggregator, dialog service, the stand-in servers, the service locator and the module's registrations.
using System.IO;
using CommonServiceLocator;
using NanoDropOne.Clients.Core.Interfaces.Security;
using Pegasus.Client.Core.CommonUI;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Client.Core.Messaging;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Engines
{
    public class Host
    {
        public Host()
        {
            Container = new ContainerExtension();
            Events = new EventAggregator();
            DataEngine = new DataEngine(Events);
            SignatureEngine = new SignatureEngine(Events);
            Instrument = new InstrumentConfig(Events);
            Security = new SecurityService();
            FolderBrowser = new FolderBrowserDialogService();
            var dialogService = new DialogService(Container);

            Container.RegisterInstance<IEventAggregator>(Events);
            Container.RegisterInstance<IDialogService>(dialogService);
            Container.RegisterInstance(dialogService);
            Container.RegisterInstance<IDataEngineClient>(DataEngine);
            Container.RegisterInstance<ISignatureEngineClient>(SignatureEngine);
            Container.RegisterInstance<IInstrumentConfigClient>(Instrument);
            Container.RegisterInstance<ISecurityService>(Security);
            Container.RegisterInstance<IDispatcherService>(new DispatcherService());
            Container.RegisterInstance<IFolderBrowserDialogService>(FolderBrowser);
            GlobalSettings.SecurityService = Security;
            var locator = new ServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            try
            {
                new CommonUIModule().RegisterTypes(Container);
            }
            catch (FileNotFoundException)
            {
                // No WPF here (Mono): the report templates are registered, the dialog and
                // overlay views (WPF types) are not.
            }
        }

        public ContainerExtension Container { get; }

        public EventAggregator Events { get; }

        public DataEngine DataEngine { get; }

        public SignatureEngine SignatureEngine { get; }

        public InstrumentConfig Instrument { get; }

        public SecurityService Security { get; }

        public FolderBrowserDialogService FolderBrowser { get; }
    }
}
