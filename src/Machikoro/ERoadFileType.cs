/*
 * Road tile file kinds; Tile_Num, at 7, equals the count of tile members before it.
 */
namespace Machikoro
{
    public enum ERoadFileType
    {
        Tile_C,
        Tile_I,
        Tile_L,
        Tile_O,
        Tile_T,
        Tile_U,
        Tile_Rail8Road,
        Tile_Num
    }
}
