using UnityEngine;

/// <summary>
/// [LINK-337] PlatformManagerの共通ラッパー
/// </summary>
public interface LinkAuthWrapperBase
{
	/// <summary>
	/// このハードウェアにLINKシステムを使用する時の初期化をする処理のインターフェイス
	/// </summary>
    void AuthInitialize(string linkAccessToken, string linkBaseUrl, string itemDisplayName, string base64PublicKey, bool? deleteAuthToken);

    /// <summary>
    /// LinkAuthTokenを取得するメソッドのインターフェイス
    /// </summary>
    string GetLinkAuthToken();
    /// <summary>
    /// GetLinkAuthToken returns the token directly. This method returns nothing and hands the token
    /// to onGotLinkAuthToken instead, so the call itself gives the caller no result to read.
    /// </summary>
    void RequestLinkAuthToken(LinkAuth.OnGotLinkAuthToken onGotLinkAuthToken);

    /// <summary>
    /// LinkAuthTokenを消去するメソッドのインターフェイス
    /// </summary>
    void ClearLinkAuthToken();

    /// <summary>
    /// linkAuthTokenをキーに認証業者のデータ取得に成功した場合に実行するコールバックのインターフェイス
    /// </summary>
    void ConnectLinkAuthTokenWithProvider();

    /// <summary>
    /// LinkAuthTokenを取得を試みるコールバックのインターフェイス
    /// </summary>
    void RestoreLinkAuthToken(LinkAuth.OnRestoreEndEvent onRestoreEndEvent);

    /// <summary>
    /// [LINK-259] Q &A チェック
    /// </summary>
    void CheckConnectedProvider(LinkAuth.OnCheckConnectedProvider onCheckConnectedProvider);

    /// <summary>
    /// アカウント削除
    /// </summary>
    void DeleteLinkAccount();
}
