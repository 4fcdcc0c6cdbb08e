/*
 * Holds an inspector-assigned array of balloon sprites for other battle menu code to read.
 */
namespace UI
{
    using UnityEngine;

    public class BattleMenuBalloonImageManager : EngineBehaviour
    {
        public Sprite[] BalloonImageList;
    }
}
