// Stand-in for Microsoft.AppCenter (not served here): start of the SDK with its services; the logs
// the services take are kept in process, as the SDK keeps them before sending (there is no
// service to send them to here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object _Lock = new object();
        private static readonly HashSet<Type> _StartedServices = new HashSet<Type>();
        private static readonly List<object> _PendingLogs = new List<object>();

        public static bool Configured { get; private set; }

        /// <summary>
        /// Configures with the app secret once and starts each service given.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (_Lock)
            {
                Configured = Configured || !string.IsNullOrEmpty(appSecret);
                if (!Configured)
                    return;
                foreach (var service in services)
                    _StartedServices.Add(service);
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (_Lock)
                return _StartedServices.Contains(service);
        }

        /// <summary>
        /// A log of a service that was not started is dropped.
        /// </summary>
        internal static void Enqueue(Type service, object log)
        {
            lock (_Lock)
            {
                if (_StartedServices.Contains(service))
                    _PendingLogs.Add(log);
            }
        }
    }
}
