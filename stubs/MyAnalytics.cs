// Stand-in for the analytics service (MyAnalytics): each event is logged.
using UnityEngine;

public static class MyAnalytics
{
    public static void LogEvent(string name, string category) => Debug.Log("Analytics: " + category + " " + name);
    public static void LogClick(string name, string category) => Debug.Log("Analytics: click " + category + " " + name);
    public static void LogSuccess(string name) => Debug.Log("Analytics: success " + name);
    public static void LogFail(string name, string reason) => Debug.Log("Analytics: fail " + name + " " + reason);
    public static void LogCraft(string item) => Debug.Log("Analytics: craft " + item);
    public static void LogMachineCraft(string item) => Debug.Log("Analytics: machine craft " + item);
}
