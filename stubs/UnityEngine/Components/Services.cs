// Stand-in for the Unity service namespaces the code imports: Analytics (recorded, not sent), Assertions, SocialPlatforms, Purchasing's Obfuscator (no decoder).
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Every custom event, in order, with a copy of its data.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Recorded = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Recorded.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            var parts = new List<string>();
            foreach (var p in data) parts.Add(p.Key + "=" + p.Value);
            Debug.Log("[analytics] " + customEventName + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Receipt-validation key decoding is not part of the stand-in: it decodes nothing.</summary>
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key) { throw new NotSupportedException("Receipt validation keys are not available in the headless engine."); }
    }
}

// The code imports these namespaces without naming anything in them; each needs one type to exist.
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class NamespacePlaceholder { } }
