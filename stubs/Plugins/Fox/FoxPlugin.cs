// Stand-in for the FOX conversion-tracking plug-in: writes each conversion, session, LTV point and
// purchase event it would send to the log, with the parameters added since the last send.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FoxPlugin
{
    private static readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

    public static void sendConversion(string url)
    {
        Send("conversion " + url);
    }

    public static void sendStartSession()
    {
        Send("start session");
    }

    /// <summary>Adds a parameter to the next LTV point or event sent.</summary>
    public static void addParameter(string name, string value)
    {
        parameters.Add(new KeyValuePair<string, string>(name, value));
    }

    public static void sendLtv(int ltvId)
    {
        Send("ltv " + ltvId);
    }

    public static void sendEventPurchase(string eventName, string action, string label, string orderId, string userId, string sku, double price, int quantity, string currency)
    {
        Send(string.Format("event {0} action={1} label={2} order={3} user={4} sku={5} price={6} quantity={7} currency={8}",
            eventName, action, label, orderId, userId, sku, price, quantity, currency));
    }

    private static void Send(string what)
    {
        string sent = parameters.Count == 0 ? string.Empty : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value));
        parameters.Clear();
        UnityEngine.Debug.Log("[FOX] " + what + sent);
    }
}
