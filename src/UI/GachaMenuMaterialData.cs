/*
 * Holds art and flags for one gacha, set in the inspector. The draw button manager reads the
 * single and multi info images for its buttons. In parking mode it needs ButtonInfomationImages to
 * hold at least three sprites, one per slot. A null image only skips that button's info picture.
 */
using UnityEngine;

namespace UI
{
    public class GachaMenuMaterialData : EngineBehaviour
    {
        [TooltipAttribute("背景画像")]
        public Sprite BGImage;

        [TooltipAttribute("一覧用ボタン下地")]
        public Sprite TopButtonBaseImage;

        [TooltipAttribute("一覧用ボタン画像")]
        public Sprite TopButtonIconImage;

        [TooltipAttribute("バナー")]
        public Sprite BannerImage;

        [TooltipAttribute("トピックで表示する画像一覧")]
        public Sprite[] TopicImageList;

        [TooltipAttribute("ガチャ決定ボタンのprefab")]
        public GameObject GachaButtonPrefab;

        [TooltipAttribute("単ボタン用お知らせ画像")]
        public Sprite SingleInfomationImage;

        [TooltipAttribute("複数ボタン用お知らせ画像")]
        public Sprite MultiInfomationImage;

        [TooltipAttribute("単・複数以外のボタン用お知らせ画像")]
        public Sprite[] ButtonInfomationImages;

        [TooltipAttribute("期限表示をしない")]
        public bool IsDisableViewTimeLimit;
    }
}
