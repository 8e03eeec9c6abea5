/*
 * Holds one shared, static copy of the standard-curve state for a custom method: the active
 * method, its standards, their target concentrations, which standards have been measured, and the
 * chosen curve type. ResetMethodSettings loads this state from a method. Edited concentrations are
 * written back with UpdateStandardListWithNewConcentrations. CurrentLoadStandardId gives the
 * position of the next standard still to be measured. ResetToDefault swaps the lists for new empty
 * ones. StandardList, ConcentrationList and CollectedStandardList are parallel: entry i of each
 * describes the same standard. GetColorimetricsStandardMethod builds a preset protein method
 * without touching any of this state.
 */
using System;
using System.Collections.Generic;
using DataStorage.SharedObjects;
using Pegasus.Common.Constants;
using DataStorage.SharedObjects_S;

namespace Pegasus.Client.Core.CommonUI.PlotHelper
{
    public static class CustomStandardSettings
    {
        public static string ResultUnitsString;
        public static string StandardsUnitsString;

        /// <summary>
        /// Replaced on every ResetMethodSettings call, even when the method has no standards;
        /// IsStandardMethod reads it directly.
        /// </summary>
        public static CustomMethodParametersInfo MethodParaInfo;

        /// <summary>
        /// ResetMethodSettings sets this to false only when it loads a non-empty standard list;
        /// ResetToDefault leaves it unchanged.
        /// </summary>
        public static bool DoneWithStandards;

        public static void ResetMethodSettings(CustomMethodParametersInfo methodInfo)
        {
            // With a null or empty standard list, the three lists, CurveType and DoneWithStandards
            // keep their previous values, and only MethodParaInfo is replaced below.
            if (methodInfo.StandardList != null && methodInfo.StandardList.Count > 0)
            {
                StandardList.Clear();
                ConcentrationList.Clear();
                CollectedStandardList.Clear();
                // Each standard adds one concentration and one false flag, which keeps the three
                // lists the same length and marks every standard as not yet measured.
                foreach (var item in methodInfo.StandardList)
                {
                    StandardList.Add(item);
                    ConcentrationList.Add(item.StandardConcentration);
                    CollectedStandardList.Add(false);
                }
                CurveType = methodInfo.CurveType;
                DoneWithStandards = false;
            }
            MethodParaInfo = methodInfo;
        }

        /// <summary>
        /// ResetToDefault replaces these with new instances rather than clearing them, so any
        /// reference taken earlier keeps the old contents.
        /// </summary>
        public static List<double> ConcentrationList = new List<double>();
        public static List<bool> CollectedStandardList = new List<bool>();
        public static List<DataStorage.SharedObjects.StandardInfo> StandardList = new List<StandardInfo>();
        public static CurveTypeEnum CurveType = CurveTypeEnum.Linear;

        public static bool IsStandardMethod
        {
            get
            {
                // Needs MethodParaInfo to have been set by ResetMethodSettings; while it is null
                // this throws a NullReferenceException.
                return MethodParaInfo.IsStandardCurveMethod;
            }
        }

        public static bool StandardCurveValid { get; set; }

        public static bool ConcentrationsChanged;

        /// <summary>
        /// Returns the index of the first standard whose collected flag is false. For flags [true,
        /// true, false] it returns 2; when every flag is true it returns ConcentrationList.Count,
        /// one past the last standard, which signals that all are collected.
        /// </summary>
        public static int CurrentLoadStandardId
        {
            get
            {
                for (int i = 0; i < CollectedStandardList.Count; i++)
                {
                    if (false == CollectedStandardList[i])
                    {
                        return i;
                    }
                }
                return ConcentrationList.Count;
            }
        }

        public static float MaxConcentrationValue()
        {
            // Starting at 0 means an empty list, or one with only negative concentrations, yields
            // 0. For concentrations 0.5, 2 and 1 the result is 2.
            float value = 0f;
            if (null != StandardList && StandardList.Count > 0)
            {
                foreach (var item in StandardList)
                {
                    if (item.StandardConcentration > value)
                    {
                        value = item.StandardConcentration;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Update all StandardList Concentrations. The number nees to be same.
        /// </summary>
        public static bool UpdateStandardListWithNewConcentrations()
        {

            // The lists are matched by position, so a length mismatch returns false and changes
            // nothing.
            if (ConcentrationList.Count != StandardList.Count)
            {
                return false;
            }
            int count = 0;
            // Every collected flag is rebuilt as false, so after a concentration update all
            // standards must be measured again.
            CollectedStandardList.Clear();
            foreach (var item in StandardList)
            {
                // ConcentrationList holds doubles but StandardConcentration is a float, so each
                // value is narrowed and may lose precision.
                item.StandardConcentration = (float)ConcentrationList[count];
                CollectedStandardList.Add(false);
                count++;
            }
            return true;
        }

        /// <summary>
        /// Leaves MethodParaInfo, DoneWithStandards, StandardCurveValid, ShowCurrent and the unit
        /// strings untouched.
        /// </summary>
        public static void ResetToDefault()
        {
            ConcentrationList = new List<double>();
            CollectedStandardList = new List<bool>();
            StandardList = new List<StandardInfo>();
            CurveType = CurveTypeEnum.Linear;
            DeleteList = new List<int>();
            ConcentrationsChanged = false;
        }


        // Get the selected Curvetype
        public static string GetCurveType()
        {
            return GetCurveType(CurveType);
        }

        // Get the selected Curvetype
        public static string GetCurveType(CurveTypeEnum curveType)
        {
            // Maps a curve type to its localized display name.
            switch (curveType)
            {
            case CurveTypeEnum.Linear:
                return Resources.Localization.Strings.strLinear;

            case CurveTypeEnum.LinearThruZero:
                return Resources.Localization.Strings.strLinearThruZero;

            case CurveTypeEnum.Linear2Point:
                // Linear2Point is shown as the interpolation text, not as a linear variant.
                return Resources.Localization.Strings.strInterpolation;

            case CurveTypeEnum.SecondDegreePoly:
                return Resources.Localization.Strings.strSecondOrderPoly;

            case CurveTypeEnum.SecondDegreePolyThruZero:
                return Resources.Localization.Strings.strSecondOrderPolyThruZero;

            case CurveTypeEnum.ThirdDegreePoly:
                return Resources.Localization.Strings.strThirdOrderPoly;

            case CurveTypeEnum.ThirdDegreePolyThruZero:
                return Resources.Localization.Strings.strThirdOrderPolyThruZero;

            default:
                // Any value not listed above falls back to the linear text.
                return Resources.Localization.Strings.strLinear;
            }
        }

	    public static CustomMethodParametersInfo GetColorimetricsStandardMethod(string applicationType, Pegasus.Common.Constants.ProteinUnitsEnum proteinUnit, DataStorage.SharedObjects_S.CurveTypeEnum curveType)
        {
            CustomMethodParametersInfo genStdMethod = new CustomMethodParametersInfo();
            // The result is a new standard-curve method. Its wavelength starts at 562 and is then
            // chosen by applicationType.
            genStdMethod.IsStandardCurveMethod = true;
            genStdMethod.CurveType = curveType;
            genStdMethod.AnalysisWavelength = 562;
            genStdMethod.ResultName = Resources.Localization.Strings.Protein;
		    // A Conc protein unit gives mg/mL; every other unit gives µg/mL.
		    genStdMethod.ResultUnits = ((proteinUnit == Pegasus.Common.Constants.ProteinUnitsEnum.Conc) ? DataStorage.SharedObjects.CustomMethodUnitsEnum.mg_mL : DataStorage.SharedObjects.CustomMethodUnitsEnum.µg_mL);
            genStdMethod.AnalysisEquation = new EquationInfo() { EquationName = Resources.Localization.Strings.str10mmAbs};

            // The match is exact and case-sensitive. An application type not listed keeps 562, so
            // "ProteinBradford" gives 595 but "proteinbradford" stays at 562.
            switch (applicationType)
            {
            case "ProteinBCA":
                genStdMethod.AnalysisWavelength = 562;
                break;

            case "ProteinBradford":
                genStdMethod.AnalysisWavelength = 595;
                break;

            case "ProteinLowry":
                genStdMethod.AnalysisWavelength = 650;
                break;

            case "ProteinPierce660nm":
                genStdMethod.AnalysisWavelength = 660;
                break;
            }

            return genStdMethod;
        }

        public static bool ShowCurrent = false;
        /// <summary>
        /// Temp list for delting
        /// </summary>
        public static List<int> DeleteList = new List<int>();

	}
}
