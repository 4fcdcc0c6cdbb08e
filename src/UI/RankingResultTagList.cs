//****************************************************************
// ランキング結果表示タグリスト
//****************************************************************
using UnityEngine;

namespace UI
{
	//****************************************************************
	// ランキング結果表示タグリスト
	//****************************************************************
	public class RankingResultTagList : EngineBehaviour
	{
		/// <summary>
		/// Tags are matched against GetMyTag; both branches in SetCurrentTag skip null entries.
		/// </summary>
		public RankingTag[]		TagList;					//!< タグリスト

		/// <summary>
		/// Assigned by SetCurrentTag and returned by GetCurrenTag.
		/// </summary>
		private Machikoro.RankingInfoListType	currentTag;		//!< 現在のタグ

		//****************************************************************
		// タグ取得
		//****************************************************************
		public Machikoro.RankingInfoListType GetCurrenTag() { return currentTag; }

		//****************************************************************
		// タグセット
		//****************************************************************
		public void SetCurrentTag( Machikoro.RankingInfoListType tagType )
		{
			// Stored before the loop, so GetCurrenTag reports the requested type even when no tag
			// in TagList matches it.
			currentTag = tagType;

			foreach( var tag in TagList )
			{
				// A match is moved to the last sibling so it draws above the other tags, then
				// enabled. If several tags share the type, the last one visited ends on top.
				if( tag != null &&
					tag.GetMyTag() == tagType )
				{
					// このタグのみ更新
					tag.transform.SetAsLastSibling();
					tag.enabled = true;
				}
				else if( tag != null )
				{
					// 他のタグは無効
					tag.enabled = false;
				}
			}
		}

		//****************************************************************
		// タグの有効・無効の切り替え
		//****************************************************************
		public void SetTagEnable( Machikoro.RankingInfoListType tagType, bool isEnable )
		{
			// Passing false does nothing: the current tag and every tag's enabled state stay as
			// they are.
			if( isEnable )
			{
				// タグセットに丸投げ
				SetCurrentTag( tagType );
			}
		}

		//****************************************************************
		// 初期化
		//****************************************************************
		void Awake()
		{
		}

		//****************************************************************
		// 更新
		//****************************************************************
		void Update()
		{
		}
	};
}
