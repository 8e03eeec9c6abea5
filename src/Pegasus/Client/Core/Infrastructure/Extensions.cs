using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Pegasus.Client.Core.Infrastructure.Services;
using Pegasus.Common.Utilities;

namespace Pegasus.Client.Core.Infrastructure
{
    public static class Extensions
    {
        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; with no WPF
        /// application, or already on that thread, it runs in place.
        /// </summary>
        public static void RunOnUI(Action action)
        {
            var dispatcher = OtherUiDispatcher();
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                Invoke(dispatcher, action);
            }
        }

        public static void RunOnUI(this IDispatcherService dispatcherService, Action action)
        {
            dispatcherService.BeginInvoke(action);
        }

        // A measurement's stored data (MeasurementTO.Blob), read as SerializationExtension reads it.
        public static Dictionary<string, string> DeserializeToDictionary(this byte[] blob)
        {
            return SerializationExtension.DeserializeFromBytes<Dictionary<string, string>>(blob);
        }

        public static Dictionary<string, object> DeserializeDictionaryFromBytes(this byte[] blob)
        {
            return SerializationExtension.DeserializeFromBytes<Dictionary<string, object>>(blob);
        }

        // The WPF calls sit in their own methods, so this class also runs where WPF cannot load
        // (as under Mono): there is no application there.
        private static object OtherUiDispatcher()
        {
            try
            {
                return ApplicationDispatcher();
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ApplicationDispatcher()
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? null : dispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Invoke(object dispatcher, Action action) => ((Dispatcher)dispatcher).Invoke(action);
    }
}
