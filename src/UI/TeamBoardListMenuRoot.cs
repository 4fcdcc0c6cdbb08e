/*
 * Lists team boards in a fixed set of pre-placed rows handed to a BasicScrollView. Awake numbers
 * the rows, hides them and registers them with the scroll view. UpdateList fills row i from
 * viewModel.boardParamList[i], shows only the enabled entries, then decides whether the empty text
 * shows and whether the create button is usable. GetItemIndexButtonInItem maps a pressed button
 * back to its row index, or returns -1. The animation helpers play In and Out and report whether
 * layer 0's clip has not yet ended.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;


namespace UI
{
    public class TeamBoardListMenuRoot : EngineBehaviour
    {
        [SerializeField]
        private BasicScrollView List = null;

        [SerializeField]
        private TeamBoardItemRoot[] BoardItemList = null;

        [SerializeField]
        private ButtonBase BoardCreateButton = null;

        [SerializeField]
        private GameObject emptyText = null;

        [SerializeField]
        private Animator animator = null;
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        private void Awake()
        {
            List<GameObject> objectList = new List<GameObject>();
            for (int i = 0; i < BoardItemList.Length; ++i)
            {
                // Each row's index matches its array position, and UpdateList sets it again.
                BoardItemList[i].ItemIndex = i;
                BoardItemList[i].gameObject.SetActive(false);
                objectList.Add(BoardItemList[i].gameObject);
            }
            // The scroll view gets every row, including the ones hidden here.
            List.SetObjectList(objectList.ToArray());

            emptyText.SetActive(false);
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);

            // 最上部へスクロール
            List.ResetList();
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        public void StartAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_In);
            }
        }

        public void CloseAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Out);
            }
        }

        public bool IsPlayingAnimation()
        {
            if (animator != null)
            {
                float time = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                return time < 1f;
            }
            return false;
        }

        public void UpdateList(UiScene.TeamBoardTopMenuViewModel viewModel, bool initialize = false)
        {
            // アイテム更新
            int activeNum = 0;
            // The loop runs over the rows, so boardParamList needs at least as many entries as
            // there are rows; any extra entries are ignored.
            for ( int i=0; i<BoardItemList.Length; ++i)
            {
                UiScene.TeamBoardTopMenuViewModel.BoardParam param = viewModel.boardParamList[i];
                if (param.enable)
                {
                    BoardItemList[i].gameObject.SetActive( true );

                    string lastUpdate = string.Empty;
					// A LastUpdate of 0 means no update, and the "TeamBoardListUpdateNone" text is
					// shown instead of a time.
					if (param.LastUpdate != 0L)
					{
						lastUpdate = MachikoroClient.GetLastUpdateTimeString(param.LastUpdate);
					}
					else
					{
						lastUpdate = ResourceManager.CommonTextTable.GetText("TeamBoardListUpdateNone");
					}

                    BoardItemList[i].ItemIndex = i;
                    BoardItemList[i].SetupParam(param.Title, param.messageNum, lastUpdate);
                    ++activeNum;
                }
                else
                {
                    BoardItemList[i].gameObject.SetActive( false );
                }
            }

            // Example: with initialize false and no enabled rows the empty text shows; with
            // initialize true it stays hidden whatever the count.
            emptyText.SetActive(!initialize && !(activeNum > 0));

            // 相談作成ボタン無効
            bool enableCreate = activeNum < MachikoroClient.GameConfig.TeamBbsNum;
            TeamMemberStatus status = MachikoroClient.ViewModel.MyTeam.MyMemberStatus;
            bool isLeader = status == TeamMemberStatus.Leader || status == TeamMemberStatus.SubLeader;
            bool enable = enableCreate && isLeader;
            // The opposite value is written first, so the property always receives a changed value
            // before it is set to the requested one.
            BoardCreateButton.interactable = !enable;
            BoardCreateButton.interactable = enable;
        }

        public int GetItemIndexButtonInItem( ButtonBase button )
        {
            for( int j=0; j<BoardItemList.Length; ++j )
            {
                TeamBoardItemRoot item = BoardItemList[j];
                // The first row that contains the button decides the result.
                if( item.IsButtonInItem(button) )
                {
                    return item.ItemIndex;
                }
            }
            return -1;
        }
    }
}
