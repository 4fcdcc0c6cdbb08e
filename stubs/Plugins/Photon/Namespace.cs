// Stand-in for the plug-in whose namespace Photon the game's files import; they use nothing from it.
namespace Photon { }
