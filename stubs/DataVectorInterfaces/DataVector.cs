// Stand-in for the maker's data vector: a titled spectrum (or curve) with an abscissa and an ordinate of equal length.
using DataVectorResources;
using Newtonsoft.Json;

namespace DataVectorInterfaces
{
    public class VectorAxis : IVectorAxis
    {
        public AxisTypes AxisUnit { get; set; }

        [JsonIgnore]
        public string AxisUnitTextLong => DataVectorStrings.GetLongAxisTitle(AxisUnit);

        public double[] Data { get; set; } = new double[0];

        // Hands out the axis's own values, so in-place operations (smoothing) change the vector.
        public void GetData(out double[] data)
        {
            data = Data;
        }
    }

    public class DataVector : IDataVector, IParamObjectList
    {
        private readonly AnnotationObjectsHolder _annotations = new AnnotationObjectsHolder();

        public DataVector()
        {
        }

        public DataVector(string title, AxisTypes xUnit, double[] x, AxisTypes yUnit, double[] y)
        {
            Title = title;
            XAxis = new VectorAxis { AxisUnit = xUnit, Data = x };
            YAxis = new VectorAxis { AxisUnit = yUnit, Data = y };
        }

        public string Title { get; set; } = string.Empty;

        public VectorAxis XAxis { get; set; }

        public VectorAxis YAxis { get; set; }

        // A deep copy: changing the copy's values leaves this vector as it is.
        public void CloneTo(ref IDataVector target)
        {
            target = JsonConvert.DeserializeObject<DataVector>(JsonConvert.SerializeObject(this));
        }

        public void GetAxisByType(DimensionTypes dimension, out IVectorAxis axis)
        {
            axis = dimension == DimensionTypes.Ordinate ? YAxis : XAxis;
        }

        public object GetParamObjectByName(string name)
        {
            return name == "DataVectorBaseItems.AnnotationObjectsHolder" ? _annotations : null;
        }
    }

    public static class DataVectorSerialization
    {
        /// <summary>
        /// Reads a vector stored as JSON (JsonConvert.SerializeObject of a DataVector); null or empty gives null.
        /// </summary>
        public static IDataVector DeserializeDVFromString(this string text)
        {
            return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<DataVector>(text);
        }
    }
}
