/*
 * Base for popup dialogs that can end with a timeout. The constructor marks the dialog visible.
 * When the subclass gives a positive TimeoutInMilliseconds, it also starts a background loop that
 * counts whole seconds until either ProcessTimeout runs or a close cancels the
 * CancellationTokenSource. CloseDialog hides the dialog, stops the countdown, publishes
 * PopupLayerCloseEvent, runs the ProcessClosing hook and then queues the Callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pegasus.Client.Core.Infrastructure;
using Pegasus.Client.Core.Infrastructure.Events;
using Prism.Services.Dialogs;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public abstract class CustomDialogViewModelBase : DialogViewModelBase
    {
        /// <summary>
        /// Elapsed time of this dialog's countdown, reset to 0 on timeout or on close.
        /// </summary>
        private int _elapsedMilliseconds;

        /// <summary>
        /// The lock is static, so the constructor setup of all dialog instances is serialized; the
        /// countdown loop itself runs outside the lock.
        /// </summary>
        private static readonly object LockObj = new object();

        protected CancellationTokenSource CancellationTokenSource;

        private bool _isVisible;

        private bool _isSkipped;

        private bool _hasTimeout;
        
        public abstract string PopupLayerName { get; }

        public bool IsClosed { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSkipped
        {
            get => _isSkipped;
            set => SetProperty(ref _isSkipped, value);
        }
        
        public virtual int TimeoutInMilliseconds { get; }

        public bool HasTimeout
        {
            get => _hasTimeout;
            set => SetProperty(ref _hasTimeout, value);
        }

        public Action<IDialogResult> Callback { get; set; }

        public void Close()
        {
            CloseDialog("false");
        }

        protected CustomDialogViewModelBase()
        {
            lock (LockObj)
            {
                HasTimeout = false;
                IsVisible = true;
                if (CancellationTokenSource != null && !CancellationTokenSource.IsCancellationRequested)
                {
                    CancellationTokenSource.Cancel();
                }

                CancellationTokenSource = new CancellationTokenSource();
                // This is a virtual call from the base constructor. A subclass override runs
                // before the subclass constructor body, so it must not depend on fields set there.
                if (TimeoutInMilliseconds > 0)
                {
                    Task.Factory.StartNew(async () =>
                    {
                        while (!CancellationTokenSource.IsCancellationRequested &&
                               _elapsedMilliseconds < TimeoutInMilliseconds)
                        {
                            // The loop counts in 1000 ms steps, so a 1500 ms timeout fires after
                            // two ticks, at 2000 ms. A cancelled token ends the wait with an
                            // exception, which stops the loop.
                            await Task.Delay(1000, CancellationTokenSource.Token);
                            _elapsedMilliseconds += 1000;
                            if (!CancellationTokenSource.IsCancellationRequested &&
                                _elapsedMilliseconds >= TimeoutInMilliseconds)
                            {
                                // Reset before ProcessTimeout so the count starts from zero again.
                                _elapsedMilliseconds = 0;
                                ProcessTimeout();
                                break;
                            }
                        }
                    });
                }
            }
        }

        protected virtual void ProcessTimeout()
        {
            HasTimeout = true;
        }

        protected virtual void ProcessClosing()
        {
            
        }

        protected override void CloseDialog(string parameter)
        {
            IsVisible = false;
            _elapsedMilliseconds = 0;
            var r = ButtonResult.OK;
            // A null or empty parameter is treated as "true"; Close() passes "false".
            if (String.IsNullOrEmpty(parameter))
                parameter = "true";
            base.CloseDialog(parameter);
            // Cancelling after the base close stops the countdown at its next check, so
            // ProcessTimeout does not follow a completed close.
            CancellationTokenSource.Cancel(false);
            EventAggregator.GetEvent<PopupLayerCloseEvent>().Publish(parameter);
            ProcessClosing();
            // The callback is queued asynchronously through the delegate's BeginInvoke and
            // receives ButtonResult.OK whatever the parameter was.
            Callback?.BeginInvoke(new DialogResult(r), null, null);
            IsClosed = true;
        }
    }
}
