using System;
using System.Threading;
using System.Threading.Tasks;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI
{
    public static class SplashScreenHelper
    {
        #region Private Properties

        /// <summary>
        /// Private properties to identify singleton 
        /// </summary>
        private static SplashScreen SplashScreen { get; set; }

        #endregion
               
        /// <summary>
        /// Start a thread to show splashsceen
        /// </summary>
        public static void Show()
        {
            // The splash gets its own STA thread running its own dispatcher loop, so it keeps
            // rendering while the main thread loads. WPF windows require STA. Making the thread a
            // background thread lets it stop with the process.
            var splashCloseThread = new Thread(() => {
                SplashScreen = new SplashScreen();
                // Closing the splash ends this thread's dispatcher loop, so the thread finishes.
                SplashScreen.Closed += (s, e) => SplashScreen.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Background);
                SplashScreen.Show();
                System.Windows.Threading.Dispatcher.Run();
            });
            splashCloseThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if the splash is never closed.
            splashCloseThread.IsBackground = true;
            splashCloseThread.Start();
        }

        /// <summary>
        /// One token source is shared by every call. Once Close cancels it, it stays cancelled, so
        /// any later SetTimeout ends at once without showing the message.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Start a timeout task, default timeout = 30 secs
        /// if SplashScreen is not closed before the timeout, show a loading failure message and close SplashScreen
        /// </summary>
        public static void SetTimeout(int milliseconds = 30000)
        {
            Task.Factory.StartNew(async () =>
            {
                await Task.Delay(milliseconds, _cancellationTokenSource.Token);
                if (_cancellationTokenSource.IsCancellationRequested) return;

                Extensions.RunOnUI(() =>                
                    MessageBoxWPF.Show(Strings.ApplicationLoadingFailed));

                Close();

            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Close SplashScreen
        /// </summary>
        public static void Close()
        {
            // This does nothing if the splash window has not been created yet.
            if (null == SplashScreen) return;
            // This cancels a pending timeout so the loading-failure message is not shown after a
            // normal close.
            _cancellationTokenSource.Cancel(false);
            // A call from another thread is marshalled onto the splash dispatcher. A separate
            // thread does the Invoke so the caller does not wait for it.
            if (!SplashScreen.Dispatcher.CheckAccess())
            {
                var splashCloseThread = new Thread(() => {
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(SplashScreen.Close));
                });
                splashCloseThread.SetApartmentState(ApartmentState.STA);
                splashCloseThread.Start();
            }
            else
            {
                SplashScreen.Close();
            }
        }
    }
}
