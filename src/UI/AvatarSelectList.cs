/*
 * Scrolling avatar list built on BasicList's pooled row objects. SetAvatarList supplies the data,
 * and ResetList sizes the list to its count and redraws from the top. UpdateObjects then maps the
 * data entries from topIndex onward onto the pooled rows and hides any rows past the end.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;


namespace UI
{
	// スクロール付きのリストそのまんまのクラス
	public class AvatarSelectList : BasicList
	{
		private List<UiScene.LocalAvatarData> avatarList;

		private List<AvatarListButtonRoot> localButtonList;

		public void SetAvatarList(List<UiScene.LocalAvatarData> list)
		{
			avatarList = list;
		}

		public void ResetList()
		{
			if(null == avatarList)
			{
				// Before SetAvatarList has been called there is nothing to size, so the list is
				// left unchanged.
				return;
			}
			int listSize = avatarList.Count;
            ResetList(listSize);
			UpdateObjects(0);
		}

		protected override void Update()
		{
			base.Update();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override bool CreateButtonList()
		{
			if(objectList == null)
			{
				//リストオブジェクト群がない
				return false;
			}

			int BtnIdx, num = objectList.Length;
			objectButtonList = new ButtonBase[num];
			localButtonList = new List<AvatarListButtonRoot>();

			for (BtnIdx = 0; BtnIdx < objectList.Length; BtnIdx++)
			{
				objectButtonList[BtnIdx] = objectList[BtnIdx].GetComponentInChildren<ButtonBase>();
                // Each pooled row adds its ButtonBase and its AvatarListButtonRoot at the same
                // position, so objectList[n] and localButtonList[n] always refer to the same row.
                localButtonList.Add(objectList[BtnIdx].GetComponentInChildren<AvatarListButtonRoot>());
			}
			return true;
		}

		protected override void UpdateObjects(int topIndex)
		{
			if(null == avatarList)
			{
				return;
			}

			int objectNum = 0;
			int listEndNum = topIndex + objectList.Length;

            for (int i = topIndex; i < listEndNum; i++)
			{
                // Indices at or past ObjectListNum hide their row. If ObjectListNum is 5 with 3
                // pooled rows and topIndex is 4, row 0 shows entry 4 and rows 1 and 2 are hidden.
                if (i >= ObjectListNum) 
				{
					objectList[objectNum].SetActive(false);
                    objectNum++;
					continue;
				}

				objectList[objectNum].SetActive(true);
				AvatarListButtonRoot inst = localButtonList[objectNum];

				// Passes the data index i, not the row number, so the button reports which list
				// entry it stands for.
				inst.SetAvatorInfo(i, avatarList[i].avatarCardId, avatarList[i].avatarImageId);
				objectNum++;
            }
		}
	};
};
