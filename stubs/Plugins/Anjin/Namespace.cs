// Stand-in for the plug-in whose namespace DeNA.Anjin.Utilities the game's files import; they use nothing from it.
namespace DeNA.Anjin.Utilities { }
