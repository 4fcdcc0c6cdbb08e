/*
 * Holds the starting-avatar choices for AvatarSelectMenuMainView. Setup stores the back-button
 * flag and the previous scene id, then rebuilds the list from the configured card ids, and the
 * view reads entries by index. Each LocalAvatarData pairs a card id with the avatar image id and
 * the card's full name, both taken from the card database.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UiScene
	{
	public class LocalAvatarData
		{
		public int avatarImageId;
		public int avatarCardId;
		public string name;
		}

	/// <summary>
	/// アバターリストのViewModel.
	/// </summary>
	public class AvatarSelectMenuMainViewModel : UiSceneViewModel
		{
		public AvatarSelectMenuMainViewModel()
			{
			}


		/// <summary>
		/// Whether to enable back-button.
		/// </summary>
		public bool EnableBackButton
			{
			get;
			private set;
			}

		/// <summary>
		/// 前のSceneId.
		/// </summary>
		public int PrevSceneId
			{
			get;
			private set;
			}


		/// <summary>
		/// AvatarList returns this same instance, so callers see the contents that later Setup
		/// calls rebuild.
		/// </summary>
		List<LocalAvatarData> avatarList = new List<LocalAvatarData>();// アバターリスト

		/// <summary>
		/// ユーザーはアバターを作成してかを取得します
		/// </summary>
		public bool HasMadePlayer
			{
			get
				{
				// Worked out on every read from tutorial progress rather than stored.
				return EngineSingleton<Machikoro.TutorialManager>.Instance.IsDone(Machikoro.TutorialProgress.PlayerMaking);
				}
			}

		/// <summary>
		/// アバターの数を取得します.
		/// </summary>
		/// <returns>アバターの数.</returns>
		public int GetAvatarCount ()
			{
			return avatarList.Count;
			}

		/// <summary>
		/// アバター情報のリストを取得します
		/// </summary>
		public List<LocalAvatarData> AvatarList
			{
			get
				{
				return this.avatarList;
				}
			}

		/// <summary>
		/// ユーザーのアバター データを取得します
		/// </summary>
		/// <param name="index">Index.</param>
		public LocalAvatarData GetAvatarData (int index)
			{
			// Out-of-range indices, including -1, return null instead of throwing.
			if (index < 0 || index >= this.avatarList.Count)
				{
				return null;
				}

			return this.avatarList[index];
			}



		/// <summary>
		/// セットアップします.
		/// </summary>
		/// <param name="enableBack">Enable back.</param>
		/// <param name="prevSceneId">Previous scene identifier.</param>
		public void Setup (bool enableBack, int prevSceneId)
			{
			this.EnableBackButton = enableBack;
			this.PrevSceneId = prevSceneId;
			this.CreateAvatarList();
			}

		/// <summary>
		/// アバター一覧リストを作成します
		/// </summary>
		void CreateAvatarList ()
			{
			// Cleared first so repeated Setup calls do not add duplicate entries.
			avatarList.Clear();

			// 選択出来る画像データ(カードID)
			int[] avatarIdList = Machikoro.GameConfig.CardId.FirstSelectAvatarList;
			for (int i = 0; i < avatarIdList.Length; i++)
				{
				LocalAvatarData data = new LocalAvatarData();
				data.avatarCardId = avatarIdList[i];
				data.avatarImageId = ResourceManager.CardDatabase.GetAvatarId(avatarIdList[i]);
				Machikoro.CardData card = ResourceManager.CardDatabase.GetCardData(avatarIdList[i]);
				// If the card id has no card data, name stays null but the entry is still added.
				if (card != null)
					{
					data.name = card.FullName;
					}
				avatarList.Add(data);
				}
			}
		}
	}
