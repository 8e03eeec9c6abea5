using NanoDropQC.Common.Contracts.InstrumentEngine;

namespace Pegasus.Client.Core.Messaging
{
    /// <summary>
    /// Client of the instrument's configuration service. Replies come as IInstrumentConfigEvent.
    /// </summary>
    public interface IInstrumentConfigClient
    {
        /// <summary>
        /// Asks for the cuvette settings and the heater temperature.
        /// </summary>
        void StartGetCuvetteSettingsCommand();

        /// <summary>
        /// Applies cuvette use, stirrer speed and heater.
        /// </summary>
        void StartSetCuvetteSettingsCommand(CuvetteSettings settings);
    }
}
