using UnityEngine;
using System.Collections;

namespace WebApi
{
    // アイテムの購入
    public class CoLinkPurchaseItem : AppWebApi
    {
        public CoLinkPurchaseItem(string itemId, int itemPrice, bool isFirstPurchase) : base(WebApi.ApiId.CoLinkPurchaseItem)
        {
            ItemId = itemId;
            ItemPrice = itemPrice;
            IsFirstPurchase = isFirstPurchase;
        }

        public string ItemId
        {
            get;
            private set;
        }

		public int ItemPrice
		{
			get;
			private set;
		}

		public bool IsFirstPurchase
		{
			get;
			private set;
		}

        public override IEnumerator PostProcessRoutine()
        {
#if UNITY_EDITOR
            bool unityEditor = true;
#else
            bool unityEditor = false;
#endif

            if (unityEditor)
            {
                yield return null;
                Error = WebApiErrorCode.LinkPurchaseCanceled;
            }
            else
            {
                if (Machikoro.LinkManager.IsPurchaseInitialized == false || Machikoro.LinkManager.IsError)
                {
                    Error = WebApiErrorCode.LinkPurchaseNotInitialized;
                    yield break;
                }

                // アイテム購入にはアイテム情報の確認と年齢確認の２つの通信が必要

                bool done = false;
                WebApiErrorCode error = WebApiErrorCode.OK;

                LinkPurchase.CheckAgeAvailable((checkAgeResult) =>
                {
                    if (checkAgeResult == LinkErrorHandle.ResultCode.AVAILABLE)
                    {
                        LinkSystem.Log("AGE OK");

                        string gameInfo = "{\"player_id\" : " + Machikoro.MachikoroClient.ViewModel.ServerModel.player.id + "}";
                        LinkPurchase.BuyProduct(ItemId, gameInfo, (rItemId, rGameInfo, buyResult) =>
                        {
                            LinkSystem.Log("rItemId = " + rItemId + ", result =" + buyResult + ", gameInfo =" + rGameInfo);
                            if (LinkErrorHandle.ResultCode.OK == buyResult)
                            {
	                            GrowthPush.GetInstance().SetTag(
	                            	"paid_player",
	                            	"YES"
	                        	);
                            	FoxPlugin.addParameter("_sku", ItemId);
                            	FoxPlugin.addParameter("_price", ItemPrice.ToString() );
								FoxPlugin.sendLtv( 8107 );
								FoxPlugin.sendEventPurchase(
									"purchase",
									null,
									null,
									null,
									null,
									ItemId,
									(double)ItemPrice,
									1,
									"JPY"
								);
								if (IsFirstPurchase)
								{
                            		FoxPlugin.addParameter("_sku", ItemId);
                            		FoxPlugin.addParameter("_price", ItemPrice.ToString() );
									FoxPlugin.sendLtv( 8106 );
								}
                            }
                            else
                            {
                                error = WebApiErrorCode.LinkPurchaseCanceled;
                            }

                            done = true;
                        });
                    }
                    else
                    {
                        LinkSystem.Log("AGE NG:" + checkAgeResult);
                        if (checkAgeResult == LinkErrorHandle.ResultCode.CANCELED)
                        {
                            error = WebApiErrorCode.LinkPurchaseCanceled;
                        }
                        else
                        {
                            error = AppWebApi.LinkErrorCodeToWebApiErrorCode(checkAgeResult);
                        }

                        done = true;
                    }
                });

                yield return new WaitUntil(() => done);

                if (error != WebApiErrorCode.OK)
                {
                    Error = error;
                    yield break;
                }

                Error = WebApiErrorCode.OK;
            }
        }
    }
}
