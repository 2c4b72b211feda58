// Stand-in for the Adjust SDK's event tracking (com.adjust.sdk; analytics service, records events locally).
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }

        public override string ToString() { return eventToken + (revenue.HasValue ? " " + revenue.Value + " " + currency : ""); }
    }

    public static class Adjust
    {
        /// <summary>Every event sent, in order, so a run can print them.</summary>
        public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Tracked.Add(adjustEvent);
            UnityEngine.Debug.Log("[adjust] " + adjustEvent);
        }
    }
}
