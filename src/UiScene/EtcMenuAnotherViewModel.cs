/*
 * Holds the rows for the ETC extra list screen and the link auth API task that screen starts.
 * Setup builds DataList from a fixed array of text keys, one row per array index, and the view
 * reads DataList when it opens; SetupSaveLinkAuthApiTask replaces SaveLinkAuthApiTask just before
 * the view executes it.
 */
using System.Collections.Generic;
using WebApi;

namespace UiScene
{
    public class EtcMenuAnotherViewModel : UiSceneViewModel
    {
        /// <summary>
        /// Stays null until Setup first runs; later calls reuse and clear the same list instance.
        /// </summary>
        List<Machikoro.EtcAnotherData> dataList;
        public List<Machikoro.EtcAnotherData> DataList { get { return dataList; } }

        public SaveLinkAuthApiTask SaveLinkAuthApiTask { get; private set; }
        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsProcessingSaveLinkAuth { get { return false; } }


        public EtcMenuAnotherViewModel()
        {
        }

        public void Setup()
        {
            if(dataList == null)
            {
                dataList = new List<Machikoro.EtcAnotherData>();
            }
            dataList.Clear();

            // A row's array index doubles as its EEtcItem value, through the cast below and the
            // uniqueId stored on each row, so reordering these keys changes which item a row
            // stands for.
            string[] menuKeys = new string[]
            {
                "EtcMenuInquiey",
                "EtcMenuDataTakeOver",
                "EtcMenuPolicy",
                "EtcMenuCredit",
                "DiamondCheck",
                "EtcMenuCopyright",
            };
            int menuCount = menuKeys.Length;
            for (int iMenu = 0; iMenu < menuCount; ++iMenu)
            {
                // Webview系の項目は、無効時に表示しない
                if (!BuildConfig.IsWebViewEnabled)
                {
                    Machikoro.EEtcItem eitem = (Machikoro.EEtcItem)iMenu;
                    if (eitem == Machikoro.EEtcItem.Copyright || eitem == Machikoro.EEtcItem.Credit || eitem == Machikoro.EEtcItem.Inquiry)
                        continue;
                }

                Machikoro.EtcAnotherData data = new Machikoro.EtcAnotherData();
                data.uniqueId = iMenu;
                data.title = ResourceManager.CommonTextTable.GetFormatText(menuKeys[iMenu]);
                dataList.Add(data);
            }
        }

        /// <summary>
        /// Replaces any earlier task, so each request executes a new one.
        /// </summary>
        public void SetupSaveLinkAuthApiTask()
        {
            SaveLinkAuthApiTask = new SaveLinkAuthApiTask();
        }
    }
}
