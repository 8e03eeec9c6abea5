// Stand-in for the instrument's configuration service: keeps the cuvette settings and a heater that warms toward its target.
using NanoDropQC.Common.Contracts.InstrumentEngine;
using Pegasus.Client.Core.Messaging;
using Pegasus.Common.Contracts.Instrument.TransferObjects;
using Prism.Events;

namespace Engines
{
    public class InstrumentConfig : IInstrumentConfigClient
    {
        private const double RoomTemperature = 25.0;

        // Degrees the heater moves toward its target between two readings.
        private const double StepPerReading = 4.0;

        private readonly IEventAggregator _events;

        public InstrumentConfig(IEventAggregator events)
        {
            _events = events;
        }

        /// <summary>
        /// The settings last applied (HeaterTempReading holds the last reading).
        /// </summary>
        public CuvetteSettings Settings { get; } = new CuvetteSettings { HeaterTempReading = RoomTemperature };

        /// <summary>
        /// Takes a reading: the heater has moved one step toward its target (room temperature when off).
        /// </summary>
        public void StartGetCuvetteSettingsCommand()
        {
            lock (Settings)
            {
                var target = Settings.HeaterOn && Settings.HeaterTargetTemp > RoomTemperature ? Settings.HeaterTargetTemp : RoomTemperature;
                var reading = Settings.HeaterTempReading;
                Settings.HeaterTempReading = reading < target ? System.Math.Min(target, reading + StepPerReading) : System.Math.Max(target, reading - StepPerReading);
            }

            Answer(InstrumentRequestTO.RequestType.GetCuvetteSettings);
        }

        /// <summary>
        /// Applies the settings; the reply is a configuration change (GetConfig).
        /// </summary>
        public void StartSetCuvetteSettingsCommand(CuvetteSettings settings)
        {
            lock (Settings)
            {
                Settings.ChangeActive = settings.ChangeActive;
                Settings.CuvetteActive = settings.CuvetteActive;
                Settings.HeaterOn = settings.HeaterOn;
                Settings.HeaterTargetTemp = settings.HeaterTargetTemp;
                Settings.StirrerSpeed = settings.StirrerSpeed;
            }

            Answer(InstrumentRequestTO.RequestType.GetConfig);
        }

        private void Answer(InstrumentRequestTO.RequestType request)
        {
            var config = new Pegasus.Client.Core.Messaging.InstrumentConfig { LastAction = request, HeaterTempReading = Settings.HeaterTempReading };
            Server.Reply(() => _events.GetEvent<PubSubEvent<IInstrumentConfigEvent>>().Publish(new InstrumentConfigEvent { Config = config }));
        }
    }
}
