// Stand-in for the UniWebView plug-in (a native web view over the game screen): fetches the page
// over HTTP, holds the loaded HTML, lays its frame out from the insets handler, shows and hides it,
// and reports a "uniwebview://" address loaded into it as a message, as the native view does.
// Loading, showing and messages are written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

/// <summary>A message from the page: an address of the "uniwebview" scheme, split into path and arguments.</summary>
public class UniWebViewMessage
{
    public string rawMessage { get; private set; }
    public string scheme { get; private set; }
    public string path { get; private set; }
    public Dictionary<string, string> args { get; private set; }

    public UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        int colon = rawMessage.IndexOf("://", StringComparison.Ordinal);
        scheme = rawMessage.Substring(0, colon);
        string rest = rawMessage.Substring(colon + 3);
        int question = rest.IndexOf('?');
        path = Uri.UnescapeDataString(question < 0 ? rest : rest.Substring(0, question));
        args = new Dictionary<string, string>();
        if (question >= 0)
        {
            foreach (string pair in rest.Substring(question + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                args[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

    public string url;
    public bool autoShowWhenLoadComplete;

    private bool showSpinnerWhenLoading;
    private string spinnerLabelText;
    private Color backgroundColor = Color.white;
    private WWW loading;

    /// <summary>The HTML of the loaded page, and whether the view is on screen with its frame.</summary>
    public string Html { get; private set; }
    public bool IsShowing { get; private set; }
    public Rect Frame { get; private set; }

    public void SetShowSpinnerWhenLoading(bool show)
    {
        showSpinnerWhenLoading = show;
    }

    public void SetSpinnerLabelText(string text)
    {
        spinnerLabelText = text;
    }

    public void SetBackgroundColor(Color color)
    {
        backgroundColor = color;
    }

    /// <summary>Loads url: a "uniwebview://" address is a message to the game; any other is fetched (GET).</summary>
    public void Load()
    {
        if (url.StartsWith("uniwebview://", StringComparison.OrdinalIgnoreCase))
        {
            if (OnReceivedMessage != null)
            {
                OnReceivedMessage(this, new UniWebViewMessage(url));
            }
            return;
        }
        if (showSpinnerWhenLoading)
        {
            UnityEngine.Debug.Log("[UniWebView] " + spinnerLabelText);
        }
        loading = new WWW(url);
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        loading = null;
        url = baseUrl;
        OnLoaded(htmlString);
    }

    void Update()
    {
        if (loading == null || !loading.isDone)
        {
            return;
        }
        WWW done = loading;
        loading = null;
        if (!string.IsNullOrEmpty(done.error))
        {
            UnityEngine.Debug.LogWarning("[UniWebView] load failed: " + url + " " + done.error);
            return;
        }
        OnLoaded(done.text);
    }

    private void OnLoaded(string html)
    {
        Html = html;
        UnityEngine.Debug.Log("[UniWebView] loaded " + url + " (" + html.Length + " chars)");
        if (autoShowWhenLoadComplete)
        {
            Show(false, UniWebViewTransitionEdge.None, 0f);
        }
    }

    /// <summary>Puts the view on screen, inside the insets the handler gives for the screen's orientation.</summary>
    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration)
    {
        UniWebViewOrientation orientation = Screen.width >= Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait;
        UniWebViewEdgeInsets insets = InsetsForScreenOreitation != null ? InsetsForScreenOreitation(this, orientation) : new UniWebViewEdgeInsets(0, 0, 0, 0);
        Frame = new Rect(insets.left, insets.top, Screen.width - insets.left - insets.right, Screen.height - insets.top - insets.bottom);
        if (!IsShowing)
        {
            UnityEngine.Debug.Log("[UniWebView] show " + url + " in " + Frame);
        }
        IsShowing = true;
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration)
    {
        IsShowing = false;
    }
}
