using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Pegasus.Client.Core.Infrastructure.Events;
using Pegasus.Client.Core.Resources.Localization;
using Prism.Events;
using CommonServiceLocator;
using Pegasus.Common.Constants;

namespace Pegasus.Client.Core.CommonUI
{
    /// <summary>
    /// Splash Screen
    /// </summary>
    public partial class SplashScreen : Window
    {
        /// <summary>
        /// Event aggregator. Used for event publishing / subscribing.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Constructor
        /// </summary>
        public SplashScreen()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                LogException(ex.ToString());
            }

            LblVersion.Content = Strings.Version + " " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            LblCopyright.Content = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).LegalCopyright;

            // The parameterless constructor is called from SplashScreenHelper, so the aggregator
            // is resolved through the service locator. The window stays subscribed until the Home
            // view is reported.
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _eventAggregator.GetEvent<ApplicationChangeEvent>().Subscribe(HandleHomeLoaded);
        }

        /// <summary>
        /// Event handled when the application main view is loaded
        /// Close main view splash screen after the main view had been shown
        /// </summary>
        /// <param name="viewName"></param>
        private void HandleHomeLoaded(ApplicationViewName viewName)
        {
            // Other view names are ignored. Unsubscribing after Home means the close happens only
            // once.
            if (viewName != ApplicationViewName.Home) return;
            SplashScreenHelper.Close();
            _eventAggregator.GetEvent<ApplicationChangeEvent>().Unsubscribe(HandleHomeLoaded);
        }

        /// <summary>
        /// Write down the execption to the log when there is any error happens
        /// </summary>
        /// <param name="strException"></param>
        private void LogException(string strException)
        {
            // Month and day are not zero-padded, so month 3 gives "-3-" rather than "-03-". The
            // file is appended to, one file per day.
            var strLogName = "SplashScreen-" + DateTime.Now.Year + "-" +
                             DateTime.Now.Month + "-" +
                             DateTime.Now.Day + ".log";
            var strLogFile =
                Path.Combine(string.Empty, Path.Combine(SystemConstants.CommonAppFolder, strLogName));

            strException += Environment.NewLine;
            File.AppendAllText(strLogFile, strException);
        }

        /// <summary>
        /// Trigger to close Splash Screen
        /// </summary>
        /// <param name="secondsInterval"></param>
        public void StartCloseTimer(int secondsInterval)
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that creates it. Call this
            // on the splash thread if the tick is meant to close this window.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(secondsInterval) };
            timer.Tick += TimerTick;
            timer.Start();
        }

        /// <summary>
        /// Timer Tick event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                // Stopping and detaching makes the timer fire at most once.
                timer.Stop();
                timer.Tick -= TimerTick;
            }

            this.Close();
        }
    }
}
