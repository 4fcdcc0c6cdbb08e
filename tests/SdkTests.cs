/*
 * Exercises the link SDK's coroutine APIs and the asset-bundle login steps against the fixture's
 * server: account takeover by code, bundle download and checking, age-gated purchase, and bundle
 * info failures served by a local HTTP host. Run starts an API's PostProcessRoutine on a new
 * MonoBehaviour and pumps frames until the wrapped routine reports that it has ended; other tasks
 * go through ChatTests.RunTask. The LINK_TAKEOVER_CODE and LINK_BIRTH_DATE environment variables
 * supply dialog input and are cleared in finally blocks, and PlayerPrefs keys are deleted so that
 * later tests start without them.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Machikoro;
using UnityEngine;
using WebApi;
using Xunit;

public class SdkTests : IClassFixture<LinkServerFixture>
{
    /// <summary>
    /// Empty component whose only job is to host coroutines.
    /// </summary>
    private class Runner : MonoBehaviour { }

    /// <summary>Runs a client-side (Co*) API's routine on the frame loop until it ends.</summary>
    private static T Run<T>(T api) where T : AppWebApi
    {
        bool done = false;
        // A new GameObject is made on each call, and TestData.Frames fails the test if the routine
        // never ends.
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(Wrap(api.PostProcessRoutine(), () => done = true));
        Assert.True(TestData.Frames(() => done));
        return api;
    }


    private static IEnumerator Wrap(IEnumerator routine, Action onEnd)
    {
        // Yielding the inner routine runs it to its end as a nested routine before onEnd is
        // called.
        yield return routine;
        onEnd();
    }

    [Fact]
    public void TakeoverCodeRestoresTheAccountOnAnotherDevice()
    {
        // First device: the account's token, connected to a takeover code.
        LinkAuth.ClearLinkAuthToken();
        // The token is cleared first, so this request has to obtain a new one.
        Assert.Equal(WebApiErrorCode.OK, Run(new CoLinkAuthTokenRequest()).Error);
        string token = LinkManager.LinkAuthToken;
        Assert.False(string.IsNullOrEmpty(token));
        LinkAuth.ConnectLinkAuthTokenWithProvider();
        // The takeover code shows up in PlayerPrefs some frames later, so the test polls until it
        // is there.
        Assert.True(TestData.Frames(() => PlayerPrefs.GetString("LinkTakeoverCode", "") != ""));
        string code = PlayerPrefs.GetString("LinkTakeoverCode", "");

        // Second device: no token of its own; the restore dialog is given the code.
        LinkAuth.ClearLinkAuthToken();
        Environment.SetEnvironmentVariable("LINK_TAKEOVER_CODE", code);
        try {
            Assert.Equal(WebApiErrorCode.OK, Run(new CoLinkRestoreAuthToken()).Error);
        } finally {
            // Cleared even when the restore fails, so later tests never see the code.
            Environment.SetEnvironmentVariable("LINK_TAKEOVER_CODE", null);
        }
        Assert.Equal(token, LinkManager.RestoredLinkAuthToken);
        Assert.Equal(WebApiErrorCode.OK, Run(new CoLinkAuthTokenRequest()).Error);
        // Asking for the token again after the restore gives back the first device's token.
        Assert.Equal(token, LinkManager.LinkAuthToken);
    }

    /// <summary>Runs a task on the web API manager until it ends.</summary>
    [Fact]
    public void BundlesNotYetSavedSendTheLoginToTheDownloadThatMarksThemCurrent()
    {
        AppInitializer.Initialize();
        // With saved bundles cleared, the login reports SystemAssetBundleExpired and sets the
        // expired flag.
        AssetBundles.AssetBundleManager.ResetAssetBundles(true); // bundles an earlier test saved
        Assert.Equal(WebApiErrorCode.SystemAssetBundleExpired, ChatTests.RunTask(new LoginApiTask(false)).Error);
        Assert.True(MachikoroClient.ViewModel.IsAssetBundleExpired);

        AssetBundles.AssetBundleManager.ResetAssetBundles(true);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new AssetBundleDownloadManifestTask()).Error);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new AssetBundleDownloadAllTask()).Error);
        Assert.True(AssetBundles.AssetBundleManager.IsDownloadCompleted());
        // The downloaded bundles are saved under persistentDataPath/bundles, where the common
        // bundle's file must exist.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "bundles", "common")));

        // The next start's check (the login's asset bundle steps) finds them current and loads them.
        Assert.Equal(WebApiErrorCode.OK, Run(new CoAssetBundleInfo()).Error);
        Assert.Equal(WebApiErrorCode.OK, Run(new CoAssetBundleSetup()).Error);
        Assert.True(AssetBundles.AssetBundleManager.IsEnableAssetBundleManager());
    }

    [Fact]
    public void PurchaseIsRefusedWithoutAnAdultBirthDate()
    {
        PlayerPrefs.DeleteKey("LinkBirthDate");
        Assert.Equal(WebApiErrorCode.OK, Run(new CoLinkPurchaseInit()).Error);
        // After an OK init, a purchase with no stored birth date is refused with
        // BIRTHDATE_NOT_REGISTERED.
        Assert.Equal(WebApiErrorCode.LinkLib_ERROR_BIRTHDATE_NOT_REGISTERED, Run(new CoLinkPurchaseItem("diamond_120", 120, true)).Error);

        // A birth date twelve years before today, read by InputAge from the environment.
        Environment.SetEnvironmentVariable("LINK_BIRTH_DATE", DateTime.Today.AddYears(-12).ToString("yyyy-MM-dd"));
        try {
            LinkErrorHandle.ResultCode input = LinkErrorHandle.ResultCode.ERROR_UNKNOWN;
            LinkPurchase.InputAge(result => input = result);
            // The callback has already run when InputAge returns, so the result can be checked
            // right away.
            Assert.Equal(LinkErrorHandle.ResultCode.REGISTERED, input);
        } finally {
            Environment.SetEnvironmentVariable("LINK_BIRTH_DATE", null);
        }
        // The age is now registered, and the purchase is refused with
        // UNAVAILABLE_CHILD_WITHOUT_PARENT instead.
        Assert.Equal(WebApiErrorCode.LinkLib_UNAVAILABLE_CHILD_WITHOUT_PARENT, Run(new CoLinkPurchaseItem("diamond_120", 120, true)).Error);
        // Removed so that later tests start with no birth date stored.
        PlayerPrefs.DeleteKey("LinkBirthDate");
    }

    [Fact]
    public void TheBundleCheckFailsWhenTheDownloadHostGivesNoUsableInfo()
    {
        AppInitializer.Initialize();
        // A download host that answers each file it has by its name, and 404 for any other.
        var files = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        // Port 0 lets the system pick a free port; the listener is stopped and HttpListener then
        // takes that port.
        var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        port.Start();
        string host = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        var http = new System.Net.HttpListener();
        http.Prefixes.Add(host);
        http.Start();
        // The serving thread looks up each request by the last segment of its path. Exceptions are
        // swallowed, including the one GetContext throws once http.Stop runs, which ends the loop.
        new Thread(() => {
            while (http.IsListening) {
                try {
                    var context = http.GetContext();
                    string text;
                    if (files.TryGetValue(Path.GetFileName(context.Request.Url.AbsolutePath), out text)) {
                        byte[] body = System.Text.Encoding.UTF8.GetBytes(text);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    } else {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                } catch (Exception) { }
            }
        }) { IsBackground = true }.Start();
        var version = MachikoroClient.ViewModel.VersionModel;
        string hostDl = version.host_dl;
        // The download host is swapped for the local one and put back in finally.
        version.host_dl = host;
        try {
            // No developer config to download.
            Assert.Equal(WebApiErrorCode.WwwError, Run(new CoAssetBundleInfo()).Error);
            // A page in place of the developer config.
            files["developer_config.json"] = "<html></html>";
            // The dictionary entry is replaced between calls and the thread reads it on every
            // request, so the server needs no restart.
            Assert.Equal(WebApiErrorCode.AssetBundleInfoFailed, Run(new CoAssetBundleInfo()).Error);
            // A developer config for another asset version.
            files["developer_config.json"] = "{\"versionText\": \"other\", \"assetBundleInfo\": {\"url\": \"" + host + "info.json\"}}";
            Assert.Equal(WebApiErrorCode.AssetBundleInfoFailed, Run(new CoAssetBundleInfo()).Error);
            // A developer config for this app whose info sheet is not there.
            files["developer_config.json"] = "{\"assetBundleInfo\": {\"url\": \"" + host + "info.json\"}}";
            // A 404 for info.json gives the same WwwError as the missing config did.
            Assert.Equal(WebApiErrorCode.WwwError, Run(new CoAssetBundleInfo()).Error);
            // An info sheet without its list of bundles.
            files["info.json"] = "{\"version\": 1}";
            Assert.Equal(WebApiErrorCode.AssetBundleInfoFailed, Run(new CoAssetBundleInfo()).Error);
        } finally {
            version.host_dl = hostDl;
            // Stopping the listener ends the serving thread's loop.
            http.Stop();
        }
    }
}
