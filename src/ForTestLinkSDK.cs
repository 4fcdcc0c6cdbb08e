/*
 * A test screen that draws two columns of immediate-mode buttons, one for auth actions and one for
 * purchase actions, on every OnGUI pass. Each button calls one LinkAuth or LinkPurchase operation,
 * and most of them pass a callback that reports the result through LinkSystem.Log. Start
 * initializes LinkSystem and turns on debug output. Purchase buttons use the two fixed product ids
 * held in fields, and the buy buttons attach a small JSON game-info string built from the id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForTestLinkSDK : MonoBehaviour
{
	private static LinkAuth.OnGotLinkAuthToken mGotTokenEvent;

	private static LinkAuth.OnRestoreEndEvent mRestoreEndEvent;

	private static LinkAuth.OnCheckConnectedProvider mProviderCheckResult;

	private static LinkPurchase.OnSettingAvailableResult mOnSettingVaild;

	private static LinkPurchase.OnAgeAvailableResult mOnAgeResult;

	private static LinkPurchase.OnInputAgeResult mOnInputAgeResult;

	private static LinkPurchase.OnBuyResult mOnBuyResult;

	private static LinkPurchase.OnRestoreFinished mOnRestoreResult;

	private static LinkPurchase.OnConsumeResult mOnConsumeResult;

	private static LinkPurchase.OnFetchResult mOnFetchResult;

	/// <summary>
	/// These two ids are used by the buy buttons and by the fetch button, and CreateGameInfo
	/// compares against them to choose its cp value.
	/// </summary>
	private string itemId1 = "link0001g";

	private string itemId2 = "link0002g";

	// Use this for initialization
	void Start()
	{
		LinkSystem.Initialize();
		LinkSystem.SetDebugEnabled(true);
	}

	private void OnGUI()
	{
		// Every button is 300 by 100 and rows sit 120 apart (height 100 plus interval 20), so the
		// rows fall at y = 20, 140, 260 and so on.
		int x = 20;
		int y = 20;
		int width = 300;
		int height = 100;
		int interval = 20;
		int spanY = height + interval;

		// LinkAuth
		if (GUI.Button(new Rect(x, y, width, height), "Request LinkAuthToken"))
		{
			RequestLinkAuthToken();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Connect SNS"))
		{
			ConnectSNS();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Restore SNS"))
		{
			RestoreSNS();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Delete LAT Client"))
		{
			deleteLATClient();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Check Connect SNS"))
		{
			CheckConnectedSNS();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Delete LAT Client & Server"))
		{
			deleteLATClientAndServer();
		}

		// Purchase
		x = x + width + interval;
		y = 20;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:Initialize"))
		{
			PurchaseInitialize();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:CheckSetting"))
		{
			PurchaseCheckSetting();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:CheckAge"))
		{
			PurchaseCheckAge();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:InputAge"))
		{
			PurchaseInputAge();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:BuyItem1"))
		{
			PurchaseItem(itemId1);
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:BuyItem2"))
		{
			PurchaseItem(itemId2);
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Purchase:Restore"))
		{
			RestoreItem();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Fetch Items"))
		{
			fetchItems();
		}
		y += spanY;

		if (GUI.Button(new Rect(x, y, width, height), "Force Consume Items"))
		{
			forceConsumeItem();
		}
	}

	private void RequestLinkAuthToken()
	{
		// The callback's single string carries the token on SUCCESS and the error details on any
		// other code.
		LinkAuth.RequestLinkAuthToken(
			delegate(LinkErrorHandle.ResultCode resultCode, string linkAuthTokenOrErrorDetails)
			{
				if (resultCode == LinkErrorHandle.ResultCode.SUCCESS)
				{
					LinkSystem.Log("SUCCEEDED. LinkAuthToken = " + linkAuthTokenOrErrorDetails);
				}
				else
				{
					LinkSystem.Log("FAILED. Error = " + linkAuthTokenOrErrorDetails);
				}
			}
		);
	}

	private void ConnectSNS()
	{
		LinkAuth.ConnectLinkAuthTokenWithProvider();
	}

	private void RestoreSNS()
	{
		LinkAuth.RestoreLinkAuthToken(
			delegate(LinkErrorHandle.ResultCode resultCode, string linkAuthToken)
			{
				if (resultCode == LinkErrorHandle.ResultCode.SUCCESS)
				{
					LinkSystem.Log("SUCCESSED. LinkAuthToken = " + linkAuthToken);
				}
				else
				{
					// Only the result code is logged here, because this callback's string is the
					// token and has no error details.
					LinkSystem.Log("FAILED. Error = " + resultCode);
				}
			}
		);
	}

	private void CheckConnectedSNS()
	{
		LinkAuth.CheckConnectedProvider(
			delegate(LinkErrorHandle.ResultCode resultCode, bool isConnected)
			{
				if (resultCode == LinkErrorHandle.ResultCode.SUCCESS)
				{
					LinkSystem.Log("SUCCESSED. isConnected = " + isConnected);
				}
				else
				{
					LinkSystem.Log("FAILED. Error = " + resultCode);
				}
			}
		);
	}

	// Purchase
	private void PurchaseInitialize()
	{
		LinkPurchase.PurchaseInitialize();
	}

	private void PurchaseCheckSetting()
	{
		LinkPurchase.CheckSettingAvailable(
			delegate(LinkErrorHandle.ResultCode result)
			{
				// For this check, AVAILABLE is the one code counted as success. Every other code
				// is logged as a failure.
				if (result == LinkErrorHandle.ResultCode.AVAILABLE) {
					LinkSystem.Log("SUCCESSED.");
				} else {
					LinkSystem.Log("FAILED. Result = " + result);
				}
			}
		);
	}

	private void PurchaseCheckAge()
	{
		LinkPurchase.CheckAgeAvailable(
			delegate(LinkErrorHandle.ResultCode result) {
				if (result == LinkErrorHandle.ResultCode.AVAILABLE) {
					LinkSystem.Log("SUCCESSED!");
				} else {
					LinkSystem.Log("FAILED. Result = " + result);
				}
			}
		);
	}

	private void PurchaseInputAge()
	{
		LinkPurchase.InputAge(
			delegate(LinkErrorHandle.ResultCode result) {
				// REGISTERED is logged as the success case. Any other code is logged as it stands.
				if (result == LinkErrorHandle.ResultCode.REGISTERED) {
					LinkSystem.Log("REGISTERED");
				} else {
					LinkSystem.Log("InputAge " + result);
				}
			}
		);
	}

	private void PurchaseItem(string itemId)
	{
		// The callback logs the result together with the gameInfo it receives, so it can be
		// compared with the string built here.
		LinkPurchase.BuyProduct(itemId, CreateGameInfo(itemId),
			delegate(string productId, string gameInfo, LinkErrorHandle.ResultCode result) {
				LinkSystem.Log("result =" + result + ", gameInfo =" + gameInfo);
			}
		);
	}

	/// <summary>
	/// Sets cp to 100 for itemId1, 200 for itemId2 and 0 for any other id. The int form of
	/// Random.Range excludes its upper bound, so world is between 1 and 9. For example, itemId2
	/// with world 4 gives {"cp":200, "world":4}. The doubled braces escape literal braces in the
	/// format string, and the doubled quotes give quote marks in the verbatim string.
	/// </summary>
	private string CreateGameInfo(string itemId)
	{
		int cpCustomParameter = 0;
		if (itemId.Equals(itemId1)) {
			cpCustomParameter = 100;
		} else if (itemId.Equals(itemId2)) {
			cpCustomParameter = 200;
		}
		int worldCustomParameter = UnityEngine.Random.Range(1, 10);
		
		return string.Format(@"{{""cp"":{0}, ""world"":{1}}}", cpCustomParameter, worldCustomParameter);
	}

	private void RestoreItem()
	{
		LinkPurchase.RestoreProducts(
			delegate(LinkErrorHandle.ResultCode result, string detail, string[] restoreSucceededPurchases, string[] restoreFailedPurchase) {
				// This stops the activity indicator that RestoreItem starts after it calls
				// RestoreProducts.
				Handheld.StopActivityIndicator(); // ローディング終了

				string resultMessage = string.Empty;
				// Succeeded ids are listed first and failed ids after them, and each list is
				// skipped when it is null or empty. If both lists are empty, the message logged is
				// empty. The SUCCEEDED header appears only when at least one restore succeeded.
				if (result == LinkErrorHandle.ResultCode.RESTORE_FINISHED)
				{
					// 成功した場合
					if (restoreSucceededPurchases != null && restoreSucceededPurchases.Length > 0)
					{
						resultMessage += "SUCCEEDED\n";
						resultMessage += "restoreSucceededPurchases\n";
						for (int i = 0; i < restoreSucceededPurchases.Length; i++)
						{
							resultMessage += restoreSucceededPurchases[i] + "\n";
						}
					}

					// 失敗した場合
					if (restoreFailedPurchase != null && restoreFailedPurchase.Length > 0)
					{
						resultMessage += "restoreFailedPurchase\n";
						for (int i = 0; i < restoreFailedPurchase.Length; i++)
						{
							resultMessage += restoreFailedPurchase[i] + "\n";
						}
					}
				}
				else
				{
					// 想定とは違った処理終了。SDKのバグ。一時的な通信回線不良。
					resultMessage = "FAILED. Error = " + result;
				}

				LinkSystem.Log(resultMessage);
			}
		);

		// The loading indicator is shown after the restore request is made, and the restore
		// callback hides it again.
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator(); // ローディング画面表示
	}

	private void deleteLATClientAndServer()
	{
		// This is the client-and-server button, which deletes the link account. deleteLATClient
		// only clears the locally held token.
		LinkAuth.DeleteLinkAccount();
	}

	private void deleteLATClient()
	{
		LinkAuth.ClearLinkAuthToken();
	}

	private void forceConsumeItem()
	{
		LinkPurchase.ForceConsume(
			delegate(string productId, string result) {
				// This callback gets a product id and a plain string result, not a result code.
				LinkSystem.Log("result = " + result + ", productId = " + productId);	
			}
		);
	}

	private void fetchItems()
	{
		// Asks for both test ids. The callback logs the id and price of each product returned,
		// whatever the result code is.
		IEnumerable<string> productIds = new string[] { itemId1, itemId2 };
		LinkPurchase.FetchProducts(productIds,
			delegate(LinkErrorHandle.ResultCode result, List<ProductInfo> products) {
				foreach (ProductInfo product in products) {
					LinkSystem.Log("ProductId = " + product.productId + ", Price = " + product.price);
				}
			}
		);
	}
}
