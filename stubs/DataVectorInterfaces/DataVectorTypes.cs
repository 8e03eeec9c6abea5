// Stand-in for the maker's DataVectorInterfaces library: the enums and interfaces of a data vector.
using System.Collections.Generic;

namespace DataVectorInterfaces
{
    public enum AxisTypes
    {
        Wavelength,
        Absorbance,
        Concentration,
        Intensity
    }

    public enum DimensionTypes
    {
        XAxis = 0,
        ContinuousAbscissa = XAxis,
        Ordinate = 1
    }

    public enum AnnotationTypes
    {
        OrdinatePosAnnotation
    }

    public interface IVectorAxis
    {
        AxisTypes AxisUnit { get; set; }

        string AxisUnitTextLong { get; }

        void GetData(out double[] data);
    }

    public interface IDataVector
    {
        string Title { get; set; }

        void CloneTo(ref IDataVector target);

        void GetAxisByType(DimensionTypes dimension, out IVectorAxis axis);
    }

    public interface IParamObjectList
    {
        object GetParamObjectByName(string name);
    }

    public interface IAnnotationObjectsHolder
    {
        void ClearAnnotations(AnnotationTypes type, int dimension);
    }

    /// <summary>
    /// Annotations a vector carries, e.g. the peaks a peak search marked.
    /// </summary>
    public class AnnotationObjectsHolder : IAnnotationObjectsHolder
    {
        public List<(AnnotationTypes Type, int Dimension, double Position)> Annotations { get; } =
            new List<(AnnotationTypes Type, int Dimension, double Position)>();

        public void ClearAnnotations(AnnotationTypes type, int dimension)
        {
            Annotations.RemoveAll(a => a.Type == type && a.Dimension == dimension);
        }
    }
}
