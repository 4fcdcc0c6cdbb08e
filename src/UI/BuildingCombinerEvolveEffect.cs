using UnityEngine;

namespace UI
{
    /// <summary>
    /// Sound cues for the evolve animation, one method per step.
    /// </summary>
    public class BuildingCombinerEvolveEffect : EngineBehaviour
    {
        public void PlayStartSound()
        {
            AudioManager.PlaySystemSound(SystemSoundMsg.SYSTEM_SOUND_EVOLVE_DON);
        }

        public void PlayLightUpSound()
        {
            AudioManager.PlaySystemSound(SystemSoundMsg.SYSTEM_SOUND_EVOLVE_LIGHT);
        }

        public void PlayMoveSound()
        {
            AudioManager.PlaySystemSound(SystemSoundMsg.SYSTEM_SOUND_EVOLVE_MOVE);
        }
    }
}
