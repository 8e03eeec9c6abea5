/*
 * Backs the dye create/edit dialog. On open it reads the operation, the existing names and a Dye
 * from the dialog parameters, and copies the dye's fields into string properties for the view to
 * bind and edit. On a "done" result it parses those strings back into the same Dye object and
 * returns that object in the result. The caller's Dye instance is therefore changed in place.
 * Units is a fixed list filled by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Prism.Services.Dialogs;
using Pegasus.Client.Core.ViewObjects;
using Localization = Pegasus.Client.Core.Resources.Localization;

namespace Pegasus.Client.Core.CommonUI.Dialogs
{
    public class DyeCreateEditDialogViewModel:DialogViewModelBase
    {
        public DyeCreateEditDialogViewModel()
        {
            InitializeUnits();
        }

        public Dye Dye { get; set; }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string _coefficient;
        public string Coefficient
        {
            get => _coefficient;
            set => SetProperty(ref _coefficient,value);
        }

        private string _waveLength;
        public string WaveLength
        {
            get => _waveLength;
            set => SetProperty(ref _waveLength,value);
        }

        private string _correction260;
        public string Correction260
        {
            get => _correction260;
            set => SetProperty(ref _correction260,value);
        }

        private string _correction280;
        public string Correction280
        {
            get => _correction280;
            set => SetProperty(ref _correction280,value);
        }

        private string _unit;
        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit,value);
        }

        /// <summary>
        /// Holds the existing dye names as one comma-separated string built in OnDialogOpened. A
        /// name that itself contains a comma cannot be told apart from two names here.
        /// </summary>
        private string _existedNames;
        public string ExistedNames
        {
            get => _existedNames;
            set
            {
                if (value != _existedNames)
                {
                    _existedNames = value;
                    RaisePropertyChanged();
                }
            }
        }
        public List<string> Units { get; set; }

        private void InitializeUnits()
        {
            Units = new List<string>
            {
                "pmol/μL",
                "μM",
                "mM",
            };
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            // Any value other than "Create", including a missing key, selects the edit title.
            parameters.TryGetValue("Operate", out string operate);
            Title = operate == "Create"
                ? Localization.Strings.CreateDye
                : Localization.Strings.strEditDye;
            parameters.TryGetValue("Names", out List<string> existedNames);
            // The "Names" and "Dye" parameters are required. If "Names" is missing, the list is
            // null and String.Join throws. If "Dye" is missing, the property reads below throw.
            ExistedNames = String.Join(",", existedNames);
            parameters.TryGetValue("Dye", out Dye dye);
            Dye = dye;
            Name = Dye.Name;
            Unit = Dye.Unit;
            // Every value is turned into text with the current culture, the same culture that the
            // view's input filter and CreateResult's parsing use.
            Coefficient = Dye.Coefficient.ToString(CultureInfo.CurrentCulture);
            // "F0" prints the wave length with no decimals, for example 488 becomes "488".
            WaveLength = Dye.WaveLength.ToString("F0");
            // The correction factors are rounded to two decimals for display, for example 0.1234
            // is shown as "0.12". A value saved without editing keeps only that rounded precision.
            Correction260 = Math.Round(Dye.Correction260, 2).ToString();
            Correction280 = Math.Round(Dye.Correction280, 2).ToString();
        }

        protected override DialogResult CreateResult(string parameter)
        {
            DialogResult result = new DialogResult();
            // The parameter is compared case-insensitively with "done". Any other value, including
            // null, returns an empty result and leaves the Dye untouched.
            if (parameter?.ToLower() == "done")
            {
                result.Parameters.Add("Modified", true);
                Dye.Name = Name;
                Dye.Unit = Unit;
                // Each parse throws FormatException on text that is not a number in the current
                // culture, for example an empty field.
                Dye.Coefficient = double.Parse(Coefficient);
                // WaveLength must be whole-number text, for example "488". Text such as "488.5"
                // throws here.
                Dye.WaveLength = int.Parse(WaveLength);
                Dye.Correction260 = double.Parse(Correction260);
                Dye.Correction280 = double.Parse(Correction280);
                result.Parameters.Add("Dye", Dye);
            }

            return result;
        }
    }
}
