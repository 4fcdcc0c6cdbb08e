// Stand-in for the plug-in whose namespace Thinksquirrel.Fluvio the game's files import; they use nothing from it.
namespace Thinksquirrel.Fluvio { }
