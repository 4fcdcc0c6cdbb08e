/*
 * Fills one replay row: title, date, up to four player names with rank icons, and the favorite
 * icon, button text and animation. SetButtonData records the data index that GetDataIndex later
 * returns. UpdateFavorite is called separately to set the favorite state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
// リプレイリストオブジェクト
public class ReplayListButton : EngineBehaviour
{
	public Text Title;
	public Text Date;
	public Image Rank1;
	public Text PlayerName1;
	public Image Rank2;
	public Text PlayerName2;
	public Image Rank3;
	public Text PlayerName3;
	public Image Rank4;
	public Text PlayerName4;
	public GameObject FavoritIcon;
	public GameObject FavoriteButton;
	public Text FavoriteButtonText;

	public Animator Animator;

	//********お手本リプレイ********
	public GameObject PlayStartButton;
	public GameObject buttonShadow;

	public Sprite[] RankSprites;

	void Awake(){
		
	}
	
	/// <summary>
	/// Hashes of full state paths in the favorite layer, computed once and used by UpdateFavorite.
	/// </summary>
	static readonly int AnimationNameHash_FavoriteOn = Animator.StringToHash("favorite.FavoriteOn");
	static readonly int AnimationNameHash_FavoriteOff = Animator.StringToHash("favorite.FavoriteOff");

	// ボタンデータを更新
	public void SetButtonData(int Id, UiScene.Replay replay, bool isMyReplay, bool isDelete = false)
	{
		dataIndex = Id;

		if (Title != null)
		{
			Title.text = replay.titleName;
		}

		if (Date != null)
		{
			Date.text = replay.date;
		}
		
		if (PlayerName1 != null)
		{
			PlayerName1.text = replay.playerName1;
		}

		if (PlayerName2 != null)
		{
			PlayerName2.text = replay.playerName2;
		}

		if (PlayerName3 != null)
		{
			PlayerName3.text = replay.playerName3;
		}

		if (PlayerName4 != null)
		{
			PlayerName4.text = replay.playerName4;
		}

		SetRankSprite(Rank1, replay.rank1);
		SetRankSprite(Rank2, replay.rank2);
		SetRankSprite(Rank3, replay.rank3);
		SetRankSprite(Rank4, replay.rank4);

		if(FavoriteButton != null){
			// Only the player's own replays offer the favorite button.
			FavoriteButton.SetActive(isMyReplay);
		}

		// データ保存したリプレイの場合
		if(isDelete){
			// With isDelete, the play start button, its shadow and the favorite button are hidden,
			// so all three must be assigned.
			PlayStartButton.SetActive(false);
			buttonShadow.SetActive(false);
			FavoriteButton.SetActive(false);
		}
	}

	private void SetRankSprite(Image rankImage, int rank)
	{
		if (rankImage != null)
		{
			if (rank > 0)
			{
				rankImage.gameObject.SetActive(true);
				// Ranks count from 1: rank 2 uses RankSprites[1], so RankSprites needs at least as
				// many entries as the highest rank. A rank of zero or below hides the icon.
				rankImage.overrideSprite = RankSprites[rank-1];
			}
			else
			{
				rankImage.gameObject.SetActive(false);
			}
		}
	}

	public void UpdateFavorite(bool isFavorite){
		if(FavoritIcon != null){
			FavoritIcon.SetActive(isFavorite);
		}

		if(FavoriteButtonText != null){
			if(isFavorite){
				FavoriteButtonText.text = ResourceManager.CommonTextTable.GetText("ProfileReplayFavoriteDelete");
			}else {
				FavoriteButtonText.text = ResourceManager.CommonTextTable.GetText("ProfileReplayFavorite");
			}
		}

		if(Animator != null) {
			// Both states are played on the layer named favorite, apart from the animation on
			// other layers.
			var layerIndex = Animator.GetLayerIndex("favorite");
			if(isFavorite) {
				Animator.Play(AnimationNameHash_FavoriteOn, layerIndex);
			}
			else {
				Animator.Play(AnimationNameHash_FavoriteOff, layerIndex);
			}
		}
	}

	// データインデックスを返す
	public int GetDataIndex()
	{
		return this.dataIndex;
	}

	private int dataIndex;
}

}
