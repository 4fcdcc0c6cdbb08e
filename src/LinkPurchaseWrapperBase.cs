using System.Collections.Generic;

/// <summary>
/// PlatformManagerの共通ラッパー
/// </summary>
interface LinkPurchaseWrapperBase
{
	/// <summary>
	/// このハードウェアにLINKシステムを使用する時の初期化をする処理のインターフェイス
	/// </summary>
	void Initialize( string productDisplayName );

	/// <summary>
	/// 課金設定を確認する処理のインターフェイス
	/// </summary>
	void CheckSettingAvailable( LinkPurchase.OnSettingAvailableResult onResult );

	/// <summary>
	/// 保護者同意確認
	/// </summary>
	void CheckAgeAvailable( LinkPurchase.OnAgeAvailableResult onResult );

	/// <summary>
	/// 年齢入力・保護者メール承認
	/// </summary>
	void InputAge( LinkPurchase.OnInputAgeResult onResult );

	/// <summary>
	/// 生年月日県連
	/// </summary>
	void RequestBirthDate( LinkPurchase.OnBirthDateResult onResult );


    /// <summary>
    /// 課金対象のIDを指定してストアサーバから商品情報を取得の処理のインターフェイス
    /// </summary>
    void FetchProducts( IEnumerable<string> productIds, LinkPurchase.OnFetchResult onFetchResult );

	/// <summary>
	/// 選択回転の課金情報をストアサーバにリクエストで課金の処理のインターフェイス
	/// </summary>
	void BuyProduct( string productId, string gameInfo, LinkPurchase.OnBuyResult onBuyResult );

    /// <summary>
    /// [LINK-448] リストアの処理のインターフェイス
    /// </summary>
    void RestoreProducts( LinkPurchase.OnRestoreFinished onRestoreFinished );

    /// <summary>
    /// 課金対象のIDのリストでIabHelperクラスのQueryInventoryAsyncメソッドを内部で呼び出して商品情報を強制消費する
    /// </summary>
    void ForceConsume( LinkPurchase.OnConsumeResult onConsumeResult );

}
