// Stand-in for the plug-in whose namespace MaxMiniJSON the game's files import; they use nothing from it.
namespace MaxMiniJSON { }
