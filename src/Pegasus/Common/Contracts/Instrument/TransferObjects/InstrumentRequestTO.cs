namespace Pegasus.Common.Contracts.Instrument.TransferObjects
{
    /// <summary>
    /// A request to the instrument; replies name the request they answer.
    /// </summary>
    public class InstrumentRequestTO
    {
        public enum RequestType
        {
            GetConfig,
            GetCuvetteSettings
        }
    }
}
