/*
 * Where the home scene starts: Home at 0 or Gacha at 1.
 */
namespace Machikoro
{
    public enum HomeSceneStartPoint
    {
        Home,
        Gacha
    }
}
