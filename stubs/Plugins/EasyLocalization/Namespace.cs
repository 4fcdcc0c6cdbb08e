// Stand-in for the plug-in whose namespace EasyLocalization the game's files import; they use nothing from it.
namespace EasyLocalization { }
