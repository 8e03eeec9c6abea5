namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A user protein: a molar type keeps Epsilon1000 and MWkda, a mass type keeps ExtCoeff.
    /// </summary>
    public class ProteinType
    {
        public string Name { get; set; }

        public bool IsMolar { get; set; }

        public double? Epsilon1000 { get; set; }

        public double? MWkda { get; set; }

        public double? ExtCoeff { get; set; }
    }
}
