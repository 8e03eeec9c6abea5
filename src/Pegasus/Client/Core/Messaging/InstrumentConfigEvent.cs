using Pegasus.Common.Contracts.Instrument.TransferObjects;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// The instrument's reply to a configuration request.
    /// </summary>
    public interface IInstrumentConfigEvent
    {
        InstrumentConfig Config { get; }
    }

    public class InstrumentConfigEvent : IInstrumentConfigEvent
    {
        public InstrumentConfig Config { get; set; }
    }

    public class InstrumentConfig
    {
        /// <summary>
        /// The request this reply answers.
        /// </summary>
        public InstrumentRequestTO.RequestType LastAction { get; set; }

        /// <summary>
        /// The cuvette heater's temperature in °C.
        /// </summary>
        public double HeaterTempReading { get; set; }
    }
}
