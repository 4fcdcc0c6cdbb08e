// Stand-in for the plug-in whose namespace CodeStage.AntiCheat.ObscuredTypes the game's files import; they use nothing from it.
namespace CodeStage.AntiCheat.ObscuredTypes { }
