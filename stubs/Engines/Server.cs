// Stand-in for the servers' message channel: a reply arrives on another thread a little after the request.
using System;
using System.Threading.Tasks;

namespace Engines
{
    internal static class Server
    {
        // Callers that subscribe right after sending the request (EndExperimentDialogViewModel.SignData) still get the reply.
        private const int ReplyDelayMs = 50;

        public static void Reply(Action publish)
        {
            Task.Run(async () =>
            {
                await Task.Delay(ReplyDelayMs);
                publish();
            });
        }
    }
}
