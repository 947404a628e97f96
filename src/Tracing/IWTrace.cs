using System;
using System.Diagnostics;
using System.Reflection;
using Minotia.Configuration;

namespace MinoTia.Tracing
{
    /// <summary>
    /// Method entry and exit tracing through System.Diagnostics.Trace, one line each. The switches
    /// are the service settings TraceEntry and TraceExit ("true" or "false"; missing is off).
    /// </summary>
    public static class IWTrace
    {
        public static bool IsEntryEnabled
        {
            get
            {
                return IsOn("TraceEntry");
            }
        }

        public static bool IsExitEnabled
        {
            get
            {
                return IsOn("TraceExit");
            }
        }

        public static void Entry(MethodBase method, DateTime start)
        {
            Trace.WriteLine(string.Format("Entry {0}.{1} at {2:O}", method.DeclaringType, method.Name, start));
        }

        public static void Exit(MethodBase method, DateTime end, DateTime start)
        {
            Trace.WriteLine(string.Format("Exit {0}.{1} after {2} ms", method.DeclaringType, method.Name, (end - start).TotalMilliseconds));
        }

        private static bool IsOn(string setting)
        {
            bool on;

            return bool.TryParse(ConfigurationManager.ServiceAppSettings[setting], out on) && on;
        }
    }
}
