namespace Pegasus.Client.Core.ViewObjects
{
    /// <summary>
    /// A dye label: its extinction coefficient at WaveLength and its contribution at 260/280 nm.
    /// </summary>
    public class Dye
    {
        public string Name { get; set; }

        public string Unit { get; set; }

        public double Coefficient { get; set; }

        public int WaveLength { get; set; }

        public double Correction260 { get; set; }

        public double Correction280 { get; set; }
    }
}
