using System.IO;
using NanoDropQC.Common.Contracts.InstrumentEngine;
using Pegasus.Client.Core.CommonUI.Dialogs;
using Pegasus.Client.Core.Infrastructure;
using Prism.Services.Dialogs;
using Xunit;

// The cuvette settings dialog on an instrument with the cuvette option: changes go to the
// instrument at once, the heater is polled while on, and the settings are saved on close.
public class CuvetteSettingsTests : DialogTestBase
{
    private readonly string _savedBefore;

    public CuvetteSettingsTests()
    {
        _savedBefore = File.Exists(ConfigurationData.SettingsFile) ? File.ReadAllText(ConfigurationData.SettingsFile) : null;
        ConfigurationData.CuvetteOption = true;
        ConfigurationData.UseCuvette = false;
        ConfigurationData.HeatTo37 = false;
        ConfigurationData.StirSpeed = StirSpeedEnum.Off;
        ConfigurationData.PathlengthChoice = PathlengthEnum.Ten;
    }

    private CuvetteSettingsDialogViewModel Open()
    {
        var vm = Resolve<CuvetteSettingsDialogViewModel>();
        vm.OnDialogOpened(new DialogParameters());
        return vm;
    }

    [Fact]
    public void SettingsGoToTheInstrumentAndAreReadBackAtTheNextStart()
    {
        var vm = Open();
        vm.IsCuvetteActive = true;
        vm.SelectedStirSpeed = vm.StirSpeeds[3];
        vm.SelectedPathlength = vm.Pathlengths[1];
        vm.IsHeaterOn = true;

        var sent = Host.Instrument.Settings;
        Assert.Equal((true, 37, 3), (sent.HeaterOn, sent.HeaterTargetTemp, sent.StirrerSpeed));
        Assert.True(GlobalSettings.UseCuvette);
        vm.OnDialogClosed();

        // The next start: the configuration is loaded again from what was saved.
        ConfigurationData.UseCuvette = ConfigurationData.HeatTo37 = false;
        typeof(ConfigurationData).TypeInitializer.Invoke(null, null);
        Assert.Equal((true, true, StirSpeedEnum.Speed3, PathlengthEnum.Two),
            (ConfigurationData.UseCuvette, ConfigurationData.HeatTo37, ConfigurationData.StirSpeed, ConfigurationData.PathlengthChoice));
    }

    [Fact]
    public void HeaterOnShowsTheLiveTemperature()
    {
        var vm = Open();
        Assert.Equal("Heat to 37°C", vm.HeatText);
        vm.IsCuvetteActive = true;
        vm.IsHeaterOn = true;

        // The first poll reads the heater one step above room temperature.
        WaitUntil(() => vm.HeatText == "Heat to 37°C (now 29.0°C)");
        vm.OnDialogClosed();
    }

    // Reopened with the heater on, the stored settings (target 37) are sent again.
    [Fact]
    public void TurningTheCuvetteOffStopsStirringAndHeating()
    {
        ConfigurationData.UseCuvette = ConfigurationData.HeatTo37 = true;
        ConfigurationData.StirSpeed = StirSpeedEnum.Speed5;
        var vm = Open();
        Assert.Equal((true, StirSpeedEnum.Speed5), (vm.IsHeaterOn, vm.SelectedStirSpeed.Value));
        Assert.Equal((true, 37, 5), (Host.Instrument.Settings.HeaterOn, Host.Instrument.Settings.HeaterTargetTemp, Host.Instrument.Settings.StirrerSpeed));

        vm.IsCuvetteActive = false;

        Assert.Equal((false, StirSpeedEnum.Off), (vm.IsHeaterOn, vm.SelectedStirSpeed.Value));
        Assert.Equal((false, 0, 0), (Host.Instrument.Settings.HeaterOn, Host.Instrument.Settings.HeaterTargetTemp, Host.Instrument.Settings.StirrerSpeed));
        Assert.Equal((false, false), (ConfigurationData.UseCuvette, GlobalSettings.UseCuvette));
        vm.OnDialogClosed();
    }

    // Without the cuvette option nothing is loaded and a change sends nothing.
    [Fact]
    public void WithoutCuvetteOptionChangesAreNotSent()
    {
        ConfigurationData.CuvetteOption = false;
        var vm = Open();
        vm.IsCuvetteActive = true;
        vm.IsHeaterOn = true;

        Assert.False(vm.HasCuvette);
        Assert.False(Host.Instrument.Settings.HeaterOn);
        Assert.False(ConfigurationData.UseCuvette);
        vm.OnDialogClosed();
    }

    public override void Dispose()
    {
        if (_savedBefore == null)
        {
            File.Delete(ConfigurationData.SettingsFile);
        }
        else
        {
            File.WriteAllText(ConfigurationData.SettingsFile, _savedBefore);
        }

        base.Dispose();
    }
}
