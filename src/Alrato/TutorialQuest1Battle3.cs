using Alrato.Battle;
using UI;
using UnityEngine;

namespace Alrato
{
    /// <summary>
    /// Adds one preset building for the third entry on top of the TutorialControlWin base setup.
    /// </summary>
    public class TutorialQuest1Battle3 : TutorialControlWin
    {
        public override void SetBattleContext(BattleContext context, BattleSettings setting)
        {
            base.SetBattleContext(context, setting);

            // This assignment replaces the InitialCards array that the base call may have set.
            this.InitialCards      =
                new SInitialCards[]
                {
                    new SInitialCards(),
                    new SInitialCards(),
                    new SInitialCards()
                    {
                        cardBiDs        =   new string[]{
                            "model_arcade"  ,   // ゲームセンター
                        },
                        locations       =   new int[]{
                            3   ,
                        },
                    },
                };
        }
    }
}
