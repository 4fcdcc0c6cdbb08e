/*
 * Avatar identifiers; None, with value 0, is the only member declared.
 */
namespace Machikoro
{
    public enum AvatarId
    {
        None
    }
}
