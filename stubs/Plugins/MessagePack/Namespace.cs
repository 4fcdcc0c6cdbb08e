// Stand-in for the plug-in whose namespace MessagePack the game's files import; they use nothing from it.
namespace MessagePack { }
