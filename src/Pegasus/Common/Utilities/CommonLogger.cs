using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Pegasus.Common.Utilities
{
    public static class CommonLogger
    {
        /// <summary>
        /// The host's logger factory; logging is dropped until the host sets one.
        /// </summary>
        public static ILoggerFactory LoggerFactory { get; set; } = NullLoggerFactory.Instance;

        public static ILogger GetCurrent(Type type) => LoggerFactory.CreateLogger(type);

        public static ILogger GetCurrent<T>() => LoggerFactory.CreateLogger<T>();
    }
}
