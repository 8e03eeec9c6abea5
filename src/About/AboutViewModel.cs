using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Messaging;
using Pegasus.Client.Core.Resources.Localization;
using Pegasus.Common.Contracts.MeasureEngine;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Pegasus.Client.Core.CommonUI.Help;

namespace Pegasus.Client.Core.CommonUI.About
{
    public class AboutViewModel : BindableBase
    {
        /// <summary>
        /// Field initializers, including the assembly location, run before this body, so
        /// _currentAssemblyLocation is already set when the version info is read below.
        /// </summary>
        public AboutViewModel(IEventAggregator eventAggregator, IInstrumentConfigClient instrumentConfigClient, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator;
            _instrumentConfigClient = instrumentConfigClient;
            _regionManager = regionManager;

            eventAggregator.GetEvent<PubSubEvent<IConnectionStateChanged>>().Subscribe(OnHandleConnectionStateUpdated);
            eventAggregator.GetEvent<PubSubEvent<ISerialNumberChanged>>().Subscribe(OnHandleSerialNumberChanged);

            Firmware = ConfigurationData.FirmwareVersion;
            InstrumentSerialNumber = ConfigurationData.SerialNumber;

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(_currentAssemblyLocation);

            ProductVersion = (versionInfo.ProductVersion.Remove(versionInfo.ProductVersion.LastIndexOf(".")));
            Copyright = versionInfo.LegalCopyright;
            ProductName = versionInfo.ProductName;

            // Starts as the assembly's full product version; GetBundleVersion may replace it with
            // the installer bundle's version later.
            _packagerVersion = Version.Parse(versionInfo.ProductVersion);

            OKCommand = new DelegateCommand<Window>(CloseView);
            ViewAboutCommand = new DelegateCommand(ViewAbout);
            TroubleshootButtonCommand = new DelegateCommand<Window>(OpenTroubleshootWindow);
            // The can-execute predicate compares the executable's file version against the minimum
            // below.
            BrimerelIQCommand = new DelegateCommand(LaunchBrimerelIQ, CanLaunchBrimerelIQ);

            // Get the version of Pegasus from the Windows registry on a separate thread
            Task.Run(() => GetBundleVersion());

            //Setup Status Tab with current connection state
            UpdateConnectionStates(ConnectionState.Current);
        }
        
        /// <summary>
        /// Full path of this assembly file, used both for its version info and as the value
        /// GetBundleVersion looks for in the installer registry.
        /// </summary>
        readonly string _currentAssemblyLocation = Assembly.GetExecutingAssembly().Location;
        /// <summary>
        /// Lowest file version of the external IQ executable for which the launch command is
        /// enabled.
        /// </summary>
        readonly Version _minimumIQVersion = new Version(3, 2, 1, 6);
        readonly string _iqExecutablePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            "Brimerel Scientific", 
            "Brimerel Software IQ",
            "BrimerelIQ.exe");

        private readonly IEventAggregator _eventAggregator;
        private readonly IInstrumentConfigClient _instrumentConfigClient;
        private string _copyright;
        private string _dataStorage = Strings.strLocal;
        private string _displayName;
        /// <summary>
        /// Cached once the executable is found; it stays null while the file is missing, so each
        /// check looks again.
        /// </summary>
        private Version _iqVersion;
        private Version _packagerVersion;
        private readonly IRegionManager _regionManager;
        private bool _showTroubleshootButton;
        private bool _wifi = true;
        private bool _bluetooth = true;
        private string _firmware = ConfigurationData.FirmwareVersion;
        private string _productVersion = Strings.BuildDateText;
        private string _instrumentSerialNumber = ConfigurationData.SerialNumber;
        private string _instrumentStatus = Strings.strDisconnected;
        private string _instrumentServicesStatus = Strings.strDisconnected;
        private string _servicesStatus = Strings.strDisconnected;
        /// <summary>
        /// Returns the version found in the updateversion.txt file. If not found, return the assembly version
        /// </summary>
        /// <returns>Current update version</returns>
        public static string GetCurrentUpdateVersion()
        {
            const string updateVersionFilePath = @"/mnt/media_rw/extsd/updateversion.txt";
            var strVersion = Strings.UnknownText;

            if (File.Exists(updateVersionFilePath))
            {
                try
                {
                    var strContent = File.ReadAllText(updateVersionFilePath);
                    // The file is read as comma-separated key:value pairs; each pair is split at
                    // colons and only the first two parts are kept, a repeated key keeps its last
                    // value, and a pair without a colon throws, which the catch turns into the
                    // fallback. Example: "a:1,b:2.0" gives a mapped to "1" and b mapped to "2.0".
                    var strArray = strContent.Split(',');
                    var dict = new Dictionary<string, string>();
                    foreach (var s in strArray)
                    {
                        var keyPair = s.Split(':');
                        dict[keyPair[0]] = keyPair[1];
                    }
                    //get version
                    strVersion = GetEntry(dict, "nanodropdisplayversion");
                    // A missing key or an empty value gives "", mapped here to the unknown marker
                    // so the assembly-version fallback below applies.
                    if (strVersion.Length == 0) strVersion = Strings.UnknownText;
                }
                catch (Exception)
                {
                    strVersion = Strings.UnknownText;
                }
            }

            if (strVersion == Strings.UnknownText)
                strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            return strVersion;
        }

        /// <summary>
        /// Strips line feeds, so a value taken from the file's last line loses its trailing
        /// newline; an absent key gives an empty string rather than throwing.
        /// </summary>
        static string GetEntry(Dictionary<string, string> dictin, string key)
        {
            if (dictin.ContainsKey(key))
            {
                return dictin[key].Replace("\n", "");
            }
            return "";
        }


        /// <summary>
        /// Instrument status reflects only the instrument link, services status needs both the
        /// measure server and every service healthy, and the troubleshoot button shows when either
        /// is down. Example: instrument connected, server connected, one service unhealthy gives
        /// Connected, Disconnected and a visible button.
        /// </summary>
        private void UpdateConnectionStates(ConnectionState currentState)
        {
            InstrumentStatus = currentState.IsInstrumentConnected ? Strings.strConnected : Strings.strDisconnected;
            var systemStatus = currentState.IsMeasureServerConnected && TroubleShootHelper.AllServicesStatusIsHealthy();
            ShowTroubleshootButton = systemStatus == false || currentState.IsInstrumentConnected == false;
            ServicesStatus = systemStatus ? Strings.strConnected : Strings.strDisconnected;
        }

        private void OnHandleConnectionStateUpdated(IConnectionStateChanged message)
        {
            UpdateConnectionStates(message.NewState);
        }

        /// <summary>
        /// Notices reporting no change are ignored; otherwise firmware and serial number are
        /// re-read from ConfigurationData rather than from the message.
        /// </summary>
        private void OnHandleSerialNumberChanged(ISerialNumberChanged message)
        {
            if (message.IsChanged == false)
                return;

            Firmware = ConfigurationData.FirmwareVersion;
            InstrumentSerialNumber = ConfigurationData.SerialNumber;
        }

        public DelegateCommand<Window> OKCommand
        {
            get;
        }

        public DelegateCommand<Window> TroubleshootButtonCommand { get; }

        /// <summary>
        /// Closes the dialog passed as command parameter, if any, before asking the region manager
        /// to show the troubleshoot page in the main content region.
        /// </summary>
        private void OpenTroubleshootWindow(Window aboutDialog)
        {
            aboutDialog?.Close();
            //Navigate to Troubleshoot page.
            _regionManager.RequestNavigate("ContentRegion", "TroubleShootHome",
                (nr) => { var exception = nr.Error; var result = nr.Result; });
        }

        public bool ShowTroubleshootButton
        {
            get { return _showTroubleshootButton; }
            set { SetProperty(ref _showTroubleshootButton, value); }
        }

        public string ProductName
        {
            get { return _displayName; }
            set { SetProperty(ref _displayName, value); }
        }

        public string Copyright
        {
            get { return _copyright; }
            set { SetProperty(ref _copyright, value); }
        }

        public string DataStorage
        {
            get { return _dataStorage; }
            set { SetProperty(ref _dataStorage, value); }
        }

        public bool WifiConnected
        {
            get { return _wifi; }
            set { SetProperty(ref _wifi, value); }
        }

        public bool BluetoothConnected
        {
            get { return _bluetooth; }
            set { SetProperty(ref _bluetooth, value); }
        }

        public string Firmware
        {
            get { return _firmware; }
            set { SetProperty(ref _firmware, value); }
        }

        public string ProductVersion
        {
            get { return _productVersion; }
            set { SetProperty(ref _productVersion, value); }
        }

        public DelegateCommand ViewAboutCommand { get; }
        
        public string PackagerVersion => _packagerVersion.ToString();

        public DelegateCommand BrimerelIQCommand { get; }

        /// <summary>
        /// Unlike the SetProperty-based properties above, these setters notify even when the value
        /// is unchanged.
        /// </summary>
        public string InstrumentSerialNumber
        {
            get => _instrumentSerialNumber;
            set
            {
                _instrumentSerialNumber = value;
                RaisePropertyChanged(nameof(InstrumentSerialNumber));
            }
        }

        public string InstrumentStatus
        {
            get => _instrumentStatus;
            set
            {
                _instrumentStatus = value;
                RaisePropertyChanged(nameof(InstrumentStatus));
            }
        }

        public string InstrumentServicesStatus
        {
            get => _instrumentServicesStatus;
            set
            {
                _instrumentServicesStatus = value;
                RaisePropertyChanged(nameof(InstrumentServicesStatus));
            }
        }

        public string ServicesStatus
        {
            get => _servicesStatus;
            set
            {
                _servicesStatus = value;
                RaisePropertyChanged(nameof(ServicesStatus));
            }
        }

        bool CanLaunchBrimerelIQ()
        {
            if (_iqVersion != null)
                return _iqVersion >= _minimumIQVersion;

            if (!File.Exists(_iqExecutablePath))
                return false;

            _iqVersion = Version.Parse(FileVersionInfo.GetVersionInfo(_iqExecutablePath).FileVersion);
            return _iqVersion >= _minimumIQVersion;
        }

        /// <summary>
        /// The dialog passes its own window as the parameter; a null parameter does nothing.
        /// </summary>
        static void CloseView(Window view)
        {
            view?.Close();
        }

        void LaunchBrimerelIQ()
        {
            // The using block disposes the returned Process handle at once; the started program
            // keeps running.
            using (Process.Start(_iqExecutablePath))
            {
            }
        }

        /// <summary>
        /// Runs on a worker task started by the constructor; any exception, including those thrown
        /// on purpose below, is swallowed, leaving the assembly-derived name and version in place.
        /// </summary>
        void GetBundleVersion()
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    var bundleGuid = Guid.Empty;
                    // Walks each user key's Components, each component key and its values, looking
                    // for a value whose string data equals this assembly's path, ignoring case.
                    using (var uninstallList = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData"))
                    {
                        if (uninstallList == null) throw new NullReferenceException();
                        foreach (var key in uninstallList.GetSubKeyNames())
                        {
                            using (var products = uninstallList.OpenSubKey(Path.Combine(key, "Components")))
                            {
                                if (products == null) continue;
                                foreach (var product in products.GetSubKeyNames())
                                {
                                    using (var productListing = products.OpenSubKey(product))
                                    {
                                        foreach (var valueName in productListing?.GetValueNames() ?? new string[] { })
                                        {
                                            var valueFromKey = productListing?.GetValue(valueName) as string;

                                            // A non-string registry value reads as null and never
                                            // matches.
                                            if (valueFromKey != null && valueFromKey.Equals(_currentAssemblyLocation, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                // Builds a GUID string from the first 32 characters
                                                // of the matching value's name, taken in the listed
                                                // index order, and Guid.Parse reads those 32 hex
                                                // digits as a GUID; a shorter name throws into the
                                                // outer catch.
                                                int[] dependencyGuids = { 7, 6, 5, 4, 3, 2, 1, 0, 11, 10, 9, 8, 15, 14, 13, 12, 17, 16, 19, 18, 21, 20, 23, 22, 25, 24, 27, 26, 29, 28, 31, 30 };
                                                var sb = new StringBuilder();

                                                foreach (var i in dependencyGuids)
                                                {
                                                    sb.Append(valueName[i]);
                                                }

                                                bundleGuid = Guid.Parse(sb.ToString());
                                                // Ends only the value scan of this component; the
                                                // remaining components under the same user key are
                                                // still visited before the check below stops the
                                                // outer loop.
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (bundleGuid != Guid.Empty) break;
                            }
                        }
                    }

                    // With no matching component, the name and version from the assembly stay as
                    // they are.
                    if (bundleGuid == Guid.Empty) return;

                    // The B format writes the GUID as hyphenated hex digits inside braces.
                    var bundleDependentListKey = $@"SOFTWARE\Classes\Installer\Dependencies\{bundleGuid:B}\Dependents";

                    using (var bundleDependentList = baseKey.OpenSubKey(bundleDependentListKey))
                    {
                        if (bundleDependentList == null) { throw new NullReferenceException($"Unable to open necessary registry key: HKLM:\\{bundleDependentListKey}"); }
                        // Exactly one dependent is required; its subkey name becomes the GUID of
                        // the key read next, and zero or several dependents throw into the outer
                        // catch.
                        if (bundleDependentList.SubKeyCount != 1) { throw new Exception($"An unexpected number of dependents {bundleDependentList.SubKeyCount}"); }

                        bundleGuid = new Guid(bundleDependentList.GetSubKeyNames().First());
                    }

                    var bundleKey = $@"SOFTWARE\Classes\Installer\Dependencies\{bundleGuid:B}";

                    using (var bundle = baseKey.OpenSubKey(bundleKey))
                    {
                        if (bundle == null) { throw new NullReferenceException($"Unable to open necessary registry key: HKLM:\\{bundleKey}"); }

                        // Replaces the name from the file version info even when DisplayName is
                        // missing or not a string, which sets it to null.
                        ProductName = bundle.GetValue("DisplayName") as string;
                        var version = bundle.GetValue("Version") as string;
                        // A version that does not parse leaves the assembly version in place.
                        if (version != null && Version.TryParse(version, out var packagerVersion))
                        {
                            _packagerVersion = packagerVersion;
                            RaisePropertyChanged(nameof(PackagerVersion));
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the dialog modally over the main window with this view model as its data context;
        /// the call returns only after the dialog closes.
        /// </summary>
        private void ViewAbout()
        {
            AboutView aboutWindow = new AboutView(this);
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }
    }
}
