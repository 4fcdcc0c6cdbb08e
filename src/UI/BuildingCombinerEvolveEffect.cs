/*
 * Each method plays one fixed system sound with no state or checks, so calls may come in any order
 * or repeat.
 */
using UnityEngine;

namespace UI
{
    public class BuildingCombinerEvolveEffect : EngineBehaviour
    {
        public void PlayStartSound()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
        }

        public void PlayLightUpSound()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_119);
        }

        public void PlayMoveSound()
        {
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_65);
        }
    }
}
