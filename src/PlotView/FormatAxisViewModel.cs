/*
 * Backs a modal dialog for editing one plot axis range. It keeps the numbers it opened with so
 * that a range flagged as erroneous can be rolled back when the dialog closes.
 * ShowFormatAxisDialog shows the view bound to this instance, and OKCommand closes it.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Globalization;
using Pegasus.Client.Core.Resources.Localization;


namespace Pegasus.Client.Core.CommonUI.PlotView
{
    public class FormatAxisViewModel : BindableBase
    {

        #region Constructor
        /// <summary>
        /// xAxis picks the title and the precision of the text fields: two decimals for the x axis,
        /// four for the y axis, using the current culture. Under en-US, 400 becomes "400.00" or
        /// "400.0000".
        /// </summary>
        public FormatAxisViewModel(bool xAxis, double min, double max)
        {
            _title = xAxis ? Strings.strFormatWavelengthRange : Strings.strFormatYAxisRange;
            _axisMin = min;
            _axisMax = max;
            _origMax = max;
            _origMin = min;
            if (xAxis)
            {

                _strAxisMin = min.ToString("F2", CultureInfo.CurrentCulture);
                _strAxisMax = max.ToString("F2", CultureInfo.CurrentCulture);
            }
            else
            {
                _strAxisMin = min.ToString("F4", CultureInfo.CurrentCulture);
                _strAxisMax = max.ToString("F4", CultureInfo.CurrentCulture);
            }

            OKCommand = new DelegateCommand<Window>(CloseView);
            ShowFormatAxisDialogCommand = new DelegateCommand(ShowFormatAxisDialog);

        }

        #endregion

        #region Properties

        /// <summary>
        /// The constructor's values, which CloseView restores when either error flag is set.
        /// </summary>
        private double _origMin;
        private double _origMax;

        public DelegateCommand<Window> OKCommand { get; }
        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _strAxisMin;

        public string StrAxisMin
        {
            get => _strAxisMin;
            set => SetProperty(ref _strAxisMin, value);
        }

        private string _strAxisMax;

        public string StrAxisMax
        {
            get => _strAxisMax;
            set => SetProperty(ref _strAxisMax, value);
        }

        private double _axisMin;

        public double AxisMin
        {
            get => _axisMin;
            set => SetProperty(ref _axisMin, value);
        }

        private bool _errorMin;

        public bool ErrorMin
        {
            get => _errorMin;
            set => SetProperty(ref _errorMin, value);
        }

        private bool _errorMax;

        public bool ErrorMax
        {
            get => _errorMax;
            set => SetProperty(ref _errorMax, value);
        }

        private double _axisMax;

        public double AxisMax
        {
            get => _axisMax;
            set => SetProperty(ref _axisMax, value);
        }
        public DelegateCommand ShowFormatAxisDialogCommand { get; }

        private void CloseView(Window view)
        {
            if (ErrorMax || ErrorMin)
            {
                // Restores through the fields, so no PropertyChanged is raised for AxisMin or
                // AxisMax, and the string forms keep whatever was typed.
                _axisMin = _origMin;
                _axisMax = _origMax;
            }
            view?.Close();
        }

        public void ShowFormatAxisDialog()
        {
            var dialog = new FormatAxisView(this);
            dialog.Owner = Application.Current.MainWindow;
            // ShowDialog blocks until the window closes, so AxisMin and AxisMax can be read as
            // soon as this returns.
            dialog.ShowDialog();

        }

        #endregion
    }



}
