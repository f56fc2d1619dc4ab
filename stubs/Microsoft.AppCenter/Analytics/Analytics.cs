// Stand-in for Microsoft.AppCenter.Analytics (not served here): event tracking into the SDK's
// pending logs.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Enqueue(typeof(Analytics), new KeyValuePair<string, IDictionary<string, string>>(name, properties));
        }
    }
}
