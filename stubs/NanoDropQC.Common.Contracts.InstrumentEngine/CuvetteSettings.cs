// Stand-in for the maker's NanoDropQC.Common.Contracts.InstrumentEngine library: the cuvette settings sent to the instrument.
namespace NanoDropQC.Common.Contracts.InstrumentEngine
{
    public enum StirSpeedEnum
    {
        Off = 0,
        Speed1 = 1,
        Speed2 = 2,
        Speed3 = 3,
        Speed4 = 4,
        Speed5 = 5,
        Speed6 = 6,
        Speed7 = 7,
        Speed8 = 8,
        Speed9 = 9
    }

    // Values are the path length in mm.
    public enum PathlengthEnum
    {
        One = 1,
        Two = 2,
        Five = 5,
        Ten = 10
    }

    public class CuvetteSettings
    {
        public bool ChangeActive { get; set; }

        public bool CuvetteActive { get; set; }

        public bool HeaterOn { get; set; }

        public int HeaterTargetTemp { get; set; }

        public double HeaterTempReading { get; set; }

        public int StirrerSpeed { get; set; }
    }
}
