/*
 * Resident kinds, with None at 0 and Me at 1, then sixteen more up to Warrior at 17.
 */
namespace Machikoro
{
    public enum ResidentType
    {
        None,
        Me,
        Boy,
        Girl,
        Animal,
        Villain,
        Simple,
        Monster,
        Thief,
        Fishman,
        Alien,
        OldMan,
        Hero,
        Elegant,
        Egypt,
        Satan,
        Specter,
        Warrior
    }
}
