// Stand-ins for the analytics service (GoogleAnalyticsV4) and the ads service (AdManager): they
// print what they are asked and send nothing anywhere.
using System;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogScreen(string screen) => Console.WriteLine("analytics: screen " + screen);

    public void LogEvent(string category, string action, string label, long value) =>
        Console.WriteLine("analytics: event " + category + " / " + action + " / " + label + " / " + value);
}

public class AdManager : UnityEngine.Object
{
    public static AdManager instance = new AdManager();

    public void ShowInterstitial() => Console.WriteLine("ads: interstitial");
}
