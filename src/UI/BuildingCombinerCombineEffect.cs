/*
 * Plays combine-sequence sound effects, each step gated by a boolean list. Every method does
 * nothing while the list is null, so CreateSoundList must run first. PlayStartSound and
 * SoundPlayBonk each walk the same list with their own cursor, moving one slot per call.
 * SoundPlayBonk also picks a rising sound from how many enabled steps it has played so far. Reset
 * clears flags and all three counters.
 */
using UnityEngine;

namespace UI
{
    public class BuildingCombinerCombineEffect : EngineBehaviour
    {
        /// <summary>
        /// One flag per step; true means that step makes a sound.
        /// </summary>
        private bool[] activeSoundList;

        private int playSoundCount;
        private int playBonkSoundCount;
        /// <summary>
        /// Counts only enabled bonk steps, and selects which sound SoundPlayBonk plays.
        /// </summary>
        private int onSoundCount;

        public void CreateSoundList(int listCount)
        {
            // A new array starts all false and replaces any earlier list, but the counters are not
            // reset here.
            activeSoundList = new bool[listCount];
        }

        public void Reset()
        {
            if(activeSoundList == null)
            {
                return;
            }

            // Keeps the list length and only clears the flags.
            for(int i = 0; i < activeSoundList.Length; i++)
            {
                activeSoundList[i] = false;
            }
            playSoundCount = 0;
            playBonkSoundCount = 0;
            onSoundCount = 0;
        }

        public void SetActiveSound(int index, bool on)
        {
            if(activeSoundList == null)
            {
                return;
            }

            // The index is not range-checked, so an index outside the list throws
            // IndexOutOfRangeException.
            activeSoundList[index] = on;
        }

        public void PlayStartSound()
        {
            if(activeSoundList == null)
            {
                return;
            }

            // Once the cursor passes the end, further calls are ignored and the cursor stops
            // advancing.
            if(activeSoundList.Length <= playSoundCount)
            {
                return;
            }

            if(activeSoundList[playSoundCount])
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
            }
            // Advances whether or not a sound played, so each call consumes one step.
            playSoundCount++;
        }

        public void SoundPlayBonk()
        {
            if(activeSoundList == null)
            {
                return;
            }

            if(activeSoundList.Length <= playBonkSoundCount)
            {
                return;
            }

            if(activeSoundList[playBonkSoundCount])
            {
                // Example: with flags [true, false, true], the first call plays SE_100, the second
                // is silent and the third plays SE_24. From the sixth enabled step on, the default
                // case plays nothing.
                switch(onSoundCount)
                {
                    case 0:
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
                        break;

                    case 1:
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_24);
                        break;

                    case 2:
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_64_usual);
                        break;

                    case 3:
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_65);
                        break;

                    case 4:
                        AudioManager.PlaySystemSound((int)Sound.SeId.SE_119);
                        break;

                    default:
                        break;
                }

                onSoundCount++;
            }

            playBonkSoundCount++;
        }
    }
}
