/*
 * Holds what one login-bonus card scene shows. Setup looks the bonus up by id, removes it from the
 * client's play list and sets the animation flags. It also builds BonusItemList and
 * NextBonusItemList from the current and next pages. Setup clears IsMenuComplete and
 * SetMenuComplete raises it; LogInBonusDetailView polls it to step to the next card.
 */
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;

namespace UiScene
{
    public class LogInBonusMenuViewModel : UiSceneViewModel
    {
        // スタンプ.
        // kirakira.
        // menu.

        // true - 演出ありで表示.
        // false - 演出無しで表示.
        public bool PlaysStampAnim;

        public int LoginBonusId { get; private set; }

        public LoginBonusViewModel LoginBonusViewModel { get; private set; }

        public bool IsFlare { get; private set; }

        public bool IsMenuComplete { get; private set; }

        /// <summary>
        /// RewardIndex, PageSize and LoginBonusType read the loaded bonus and fall back to 0 when
        /// none is loaded.
        /// </summary>
        public int RewardIndex
        {
            get
            {
                return LoginBonusViewModel == null ? 0 : LoginBonusViewModel.RewardIndexInPage;
            }
        }

        public int PageSize
        {
            get
            {
                return LoginBonusViewModel == null ? 0 : LoginBonusViewModel.PageSize;
            }
        }


        public LoginBonusType LoginBonusType
        {
            get
            {
                return (LoginBonusType)(LoginBonusViewModel == null ? 0 : LoginBonusViewModel.LoginBonusType);
            }
        }

        public List<ItemViewModel> BonusItemList;
        public List<ItemViewModel> NextBonusItemList;
        public bool IsExistNext;

        public void SetMenuComplete()
        {
            IsMenuComplete = true;
        }


        /// <summary>
        /// 会員証を持っている.
        /// </summary>
        public bool HasPassport
        {
            get
            {
                return MachikoroClient.ViewModel.PlayerInfo.IsPassportActive;
            }
        }

        public long EndPassportTime
        {
            get
            {
                return MachikoroClient.ViewModel.PlayerInfo.PassportEndAt;
            }
        }

        /// <summary>
        /// Shows the remaining passport time while a passport is active, otherwise the no-passport
        /// text.
        /// </summary>
        public string GetPassportLimitTimeText()
        {
            if(HasPassport)
            {
                return ResourceManager.CommonTextTable.GetFormatText("ShopPassportTimeLimit_3", MachikoroClient.GetTimePassportLimitString(EndPassportTime));
            }
            else
            {
                return ResourceManager.CommonTextTable.GetText("ShopHaveNotPassport");
            }

        }

        /// <summary>
        /// 期間限定キャンペーンの残り時間.
        /// </summary>
        public long EndEventTime
        {
            // Reads the loaded bonus directly, so it needs a Setup that found its bonus.
            get
            {
                return LoginBonusViewModel.EndAt;
            }
        }

        /// <summary>
        /// Uses the same text key and time formatter as the passport limit.
        /// </summary>
        public string GetLimitTimeText()
        {
            return ResourceManager.CommonTextTable.GetFormatText("ShopPassportTimeLimit_3", MachikoroClient.GetTimePassportLimitString(EndEventTime));
        }


        /// <summary>
        /// Changed only by a Setup that finds its bonus, where it takes the isFirst value like
        /// PlaysStampAnim.
        /// </summary>
        public bool IsAutoPreventableAllButtonToEndScene { get; private set; }
        // とりあえず全ボタンを.
        // なぜホーム画面後の演出がボタンを押せてしまうのか？
        // 二つ表示しているため操作を受け付けてしまう.
        // ことを防ぐ.
        public void Setup(int loginBonusId, bool isFirst, bool isFlare)
        {
            LoginBonusId = loginBonusId;
            IsMenuComplete = false;


            LoginBonusViewModel = MachikoroClient.ViewModel.GetLoginBonusViewModelById(loginBonusId);
            // When the id is unknown, Setup stops here with IsMenuComplete false. The flags and
            // both item lists stay as an earlier Setup left them.
            if (LoginBonusViewModel == null)
            {
                return;
            }

            // The bonus leaves the play list only once it has been found.
            MachikoroClient.ViewModel.RemoveLoginBonusPlayList(loginBonusId);

            PlaysStampAnim = isFirst;
            IsAutoPreventableAllButtonToEndScene = isFirst;
            // ログイン報酬演出.
            IsFlare = isFlare;
            IsMenuComplete = false;

            BonusItemList = new List<ItemViewModel>();
            
            var pageList = LoginBonusViewModel.CurrentPage;

            var bonusList = BonusItemList;

            var itemData1 = new ItemModel();

            // Builds one ItemViewModel per slot of the current page from the slot's first item; an
            // empty slot gives type None, num 1, id 0. For example, a three-slot page whose middle
            // slot is empty yields three entries with None in the middle.
            for(var i = 0; i < pageList.SafeLength(); ++i)
            {
                // itemData1 is reused across iterations, so it is reset each time. Without this,
                // an empty slot would carry the previous slot's item.
                itemData1.type = ItemType.None.ToString();
                itemData1.num = 1;
                itemData1.id = 0;

                if(pageList[i].SafeLength() > 0)
                {
                    var item = pageList[i][0]; ;
                    itemData1.type = item.item_type.ToString();
                    itemData1.num = item.num;
                    itemData1.id = item.id;
                }
                else
                {
                    // 空.
                }
                var data = new ItemViewModel();
                data.Setup(itemData1);

                bonusList.Add(data);
            }

            NextBonusItemList = new List<ItemViewModel>();
            var nextPageList = LoginBonusViewModel.NextPage;
            var nextbonusList = NextBonusItemList;

            var itemData2 = new ItemModel();
            for (var i = 0; i < nextPageList.SafeLength(); ++i)
            {
                itemData2.type = ItemType.None.ToString();
                itemData2.num = 1;
                itemData2.id = 0;

                if (nextPageList[i].SafeLength() > 0)
                {
                    var item = nextPageList[i][0]; ;
                    itemData2.type = item.item_type.ToString();
                    itemData2.num = item.num;
                    itemData2.id = item.id;
                }
                else
                {
                    // 空.
                }

                var data = new ItemViewModel();
                data.Setup(itemData2);

                nextbonusList.Add(data);
            }
            // True when the next page has at least one slot, empty or not.
            IsExistNext = nextPageList.SafeLength() > 0;
        }

    }
}
