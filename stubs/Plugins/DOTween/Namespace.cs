// Stand-in for the plug-in whose namespace DG.Tweening the game's files import; they use nothing from it.
namespace DG.Tweening { }
