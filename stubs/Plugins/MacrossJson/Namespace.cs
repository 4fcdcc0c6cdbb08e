// Stand-in for the plug-in whose namespace Macross.Json the game's files import; they use nothing from it.
namespace Macross.Json { }
