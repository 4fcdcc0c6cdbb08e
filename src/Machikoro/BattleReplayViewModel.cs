/*
 * Wraps a BattleReplayModel, exposing its id and replay string as read-only properties.
 */
using Machikoro.Model;
namespace Machikoro
{
    public class BattleReplayViewModel
    {
        public BattleReplayViewModel(BattleReplayModel model)
        {
            this.Id = model.id;
            this.Replay = model.replay;
       }

        public ulong Id { get; private set; }
        public string Replay { get; private set; }
    }
}
