/*
 * View model for one troubleshooting row, built on Prism's BindableBase. It exposes a header,
 * error and success texts, and three status-icon flags that never show more than one icon at once.
 * Setting any flag to true makes its setter clear the other two, and each of those setters raises
 * its own change notification. Setting a flag to false clears nothing else, so the cascade stops
 * after one step. Every setter notifies even when the value is unchanged.
 */
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Pegasus.Client.Core.CommonUI
{
    public class TroubleShootItemViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private string _errorMsg = "";
        private bool _errorIconVisibility;
        private string _headerMessage = string.Empty;
        private string _succeedMsg = "";
        private bool _succeedIconVisibility;
        private bool _waitingIconVisibility;

        public TroubleShootItemViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _waitingIconVisibility = false;
            _errorIconVisibility = false;
            _succeedIconVisibility = false;
        }

        /// <summary>
        /// Clears all three flags, raising three PropertyChanged notifications. Header and message
        /// texts are left as they are.
        /// </summary>
        public void ResetStatus()
        {
            WaitingIconVisibility = false;
            ErrorIconVisibility = false;
            SucceedIconVisibility = false;
        }

        public bool WaitingIconVisibility
        {
            get => _waitingIconVisibility;
            set
            {
                // The new value is stored before the other flags are cleared. Error and Succeed
                // store theirs after clearing, but the outcome is the same because the cascade
                // only sets false.
                _waitingIconVisibility = value;
                if (value)
                {
                    ErrorIconVisibility = false;
                    SucceedIconVisibility = false;
                }

                RaisePropertyChanged();
            }
        }

        public bool ErrorIconVisibility
        {
            get => _errorIconVisibility;
            set
            {
                // For example, setting ErrorIconVisibility true while Waiting is true gives these
                // notifications in order: SucceedIconVisibility, WaitingIconVisibility, then
                // ErrorIconVisibility.
                if (value)
                {
                    SucceedIconVisibility = false;
                    WaitingIconVisibility = false;
                }

                _errorIconVisibility = value;
                RaisePropertyChanged();
            }
        }

        public bool SucceedIconVisibility
        {
            get => _succeedIconVisibility;
            set
            {
                if (value)
                {
                    ErrorIconVisibility = false;
                    WaitingIconVisibility = false;
                }

                _succeedIconVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string HeaderMessage
        {
            get => _headerMessage;
            set
            {
                _headerMessage = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorMsg
        {
            get => _errorMsg;
            set
            {
                _errorMsg = value;
                RaisePropertyChanged();
            }
        }

        public string SucceedMsg
        {
            get => _succeedMsg;
            set
            {
                _succeedMsg = value;
                // Passes the property name explicitly; the other setters rely on the caller-member
                // name, and both give the same event.
                RaisePropertyChanged(nameof(SucceedMsg));
            }
        }
    }
}
