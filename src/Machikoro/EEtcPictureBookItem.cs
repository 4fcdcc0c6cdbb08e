/*
 * Picture book sections: Building is 0, Landmark is 1 and Chara is 2.
 */
namespace Machikoro
{
    public enum EEtcPictureBookItem
    {
        Building,
        Landmark,
        Chara
    }
}
