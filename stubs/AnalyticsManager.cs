// Stand-in for the analytics service: each event logs one line.
using UnityEngine;

public static class AnalyticsManager
{
    public static void SendPopupOpenedEvent(string triggeredBy, bool isPushed) =>
        Debug.Log($"Analytics: popup opened by '{triggeredBy}', pushed {isPushed}");

    public static void SendPopupClosedEvent() => Debug.Log("Analytics: popup closed");
}
