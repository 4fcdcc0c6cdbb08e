/*
 * Kinds of loadable assets, from avatar and card images to dice, icons, prefabs and default
 * sprites or textures, valued from zero in order.
 */
using BlendModes;
using UnityEngine;


public enum ResourceType
{
    AvatarIcon,
    AvatarBustImage,
    AvatarStandImage,
    CardModelPrefab,
    CardIcon,
    CardIcons,      // UI 画像のみで構成される全カード
    CardDetailImage,
    CardFloorTexture, // カードの外装の部分 少し通常とは異なる
    DiceIcon,
    DicePrefab,
    ItemIcon,
    Banner,
    QuestIcon,
    ChatStamp,
    TeamEmblem, // チームエンブレム
    DefaultSprite,
    DefaultSprites,
    DefaultPrefabs,
    DefaultTexture
}
