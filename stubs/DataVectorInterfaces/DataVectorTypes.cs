// Stand-in for the maker's DataVectorInterfaces library: the enums and interfaces of a data vector.
namespace DataVectorInterfaces
{
    public enum AxisTypes
    {
        Wavelength,
        Absorbance,
        Concentration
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

    // The holder a peak search needs on the vector; no annotation is kept here, so none is cleared.
    public class AnnotationObjectsHolder : IAnnotationObjectsHolder
    {
        public void ClearAnnotations(AnnotationTypes type, int dimension)
        {
        }
    }
}
