// Stand-in for the Countly analytics SDK's sample script: an analytics service is not rebuilt; a reported view is only printed.
using System;

public class AppInitScript
{
    public static AppInitScript Instance { get; } = new AppInitScript();

    public void ReportView(string viewName, bool isOpenView)
    {
        Console.WriteLine("Countly view: " + viewName);
    }
}
