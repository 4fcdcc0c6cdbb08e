using System.Collections.Generic;

namespace UiScene
{
    /// <summary>
    /// The entries of the picture book choice: buildings, landmarks and characters, in the order
    /// of EEtcPictureBookItem.
    /// </summary>
    public class EtcMenuPictureBookSelectViewModel : UiSceneViewModel
    {
        List<Machikoro.EtcAnotherData> dataList;
        public List<Machikoro.EtcAnotherData> DataList { get { return dataList; } }

        public void Setup()
        {
            if (dataList == null)
            {
                dataList = new List<Machikoro.EtcAnotherData>();
            }
            dataList.Clear();

            // uniqueId is the EEtcPictureBookItem the view opens on click.
            string[] menuKeys = new string[]
            {
                "PictureBookBuilding",
                "PictureBookLandmark",
                "PictureBookChara",
            };
            for (int iMenu = 0; iMenu < menuKeys.Length; ++iMenu)
            {
                Machikoro.EtcAnotherData data = new Machikoro.EtcAnotherData();
                data.uniqueId = iMenu;
                data.title = ResourceManager.CommonTextTable.GetFormatText(menuKeys[iMenu]);
                dataList.Add(data);
            }
        }
    }
}
