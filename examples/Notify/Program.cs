using System;
using System.Reflection;
using System.Threading;
using MinoTia.EVS.CTSEdit;
using MinoTia.Tracing;

namespace MinoTia.EVS.Examples
{
    /// <summary>
    /// Sends one change notification as the editor does: Notify codesystem|valueset ID OPERATION.
    /// </summary>
    public static class Notify
    {
        public static void Main(string[] args)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                if (args.Length == 3 && args[0] == "codesystem")
                {
                    NotificationManager.Notification.NotifyCodeSystem(args[1], DateTime.UtcNow, args[2]);
                }
                else if (args.Length == 3 && args[0] == "valueset")
                {
                    NotificationManager.Notification.NotifyValueSet(args[1], DateTime.UtcNow, args[2]);
                }
                else
                {
                    Console.WriteLine("usage: Notify codesystem|valueset ID create|update|delete");
                    return;
                }

                // The proxy sends on a pool thread, which ends with the process: give it time.
                Thread.Sleep(2000);
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }
    }
}
