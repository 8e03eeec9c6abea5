// Stand-in for the maker's DataStorage.SharedObjects library: stored method parameters and standard curves.
using System;
using System.Collections.Generic;
using DataStorage.SharedObjects_S;
using DataVectorInterfaces;

namespace DataStorage.SharedObjects
{
    public enum CustomMethodUnitsEnum
    {
        M,
        moles_L,
        mM,
        µM,
        pmole_µL,
        nM,
        g_L,
        mg_L,
        µg_L,
        g_mL,
        mg_mL,
        µg_mL,
        µg_µL,
        ng_µL,
        ng_nL,
        percent,
        IU_mL
    }

    public enum MoleWeightUnitsEnum
    {
        Daltons,
        DaltonsAtomicMass,
        KiloDaltons
    }

    public class EquationInfo
    {
        public string EquationName { get; set; }
    }

    public class StandardInfo
    {
        public float StandardConcentration { get; set; }
    }

    public class CustomMethodParametersInfo
    {
        public bool IsStandardCurveMethod { get; set; }

        public CurveTypeEnum CurveType { get; set; }

        public int AnalysisWavelength { get; set; }

        public EquationInfo AnalysisEquation { get; set; }

        public string ResultName { get; set; }

        public CustomMethodUnitsEnum ResultUnits { get; set; }

        public List<EquationInfo> FormulaList { get; set; }

        public List<StandardInfo> StandardList { get; set; }
    }

    public class ComponentInfo
    {
        public string ComponentName { get; set; }
    }

    public class ChemometricMethodParametersInfo
    {
        public Guid MethodGroupDataId { get; set; }

        public List<ComponentInfo> QuantComponentList { get; set; }
    }

    /// <summary>
    /// A stored standard curve: its type label, R², the (concentration, absorbance) pairs of the
    /// standards and the sampled fitted curve.
    /// </summary>
    public class StandardDataVectors
    {
        public string CurveType { get; set; }

        public string R2Value { get; set; }

        public IDataVector AbsConcPairsDataVector { get; set; }

        public IDataVector StandardsDataVector { get; set; }
    }
}
