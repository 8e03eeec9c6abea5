// Tests share global state (GlobalSettings, ConfigurationData, the service locator).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
