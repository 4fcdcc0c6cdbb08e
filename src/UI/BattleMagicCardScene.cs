/*
 * Drives the magic card effect. Play fills in the card image and texts, fires one of the Animator
 * triggers by index, and arms only the matching particle set to start when it is next activated.
 * Start hashes the trigger and idle state names once, and caches each particle root's child
 * systems with auto-play turned off. Update then tracks whether the Animator has left its idle
 * state. IsPlaying covers the frames between Play and the Animator's first non-idle frame through
 * a pre-play flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMagicCardScene : EngineBehaviour
    {
        public GameObject Root;

        public Animator Animator;

        public Image CharaImage;
        public Text CardNameText;
        public Text CardHelpText;
        public Text CardIconHelpText;

        public ParticleSystem[] Particles;

        public ParticleSystem[][] SubParticles;

        public string[] AnimTriggerNames = new string[] { "PlayP1", "PlayP2", "PlayP3", "PlayP4" };
        public string AnimIdleStateName = "Base Layer.CharacterCardIdle";

        private int[] AnimTriggerIds;

        private int AnimIdleStateHash;

        bool isPrePlaying;
        bool isPlaying;

        /// <summary>
        /// True from Play until the Animator is back in idle. isPrePlaying bridges the frames
        /// before the trigger moves the Animator out of idle, when isPlaying would still read
        /// false.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return this.isPrePlaying || this.isPlaying;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Names are hashed once here. Play indexes this array with its index argument, so that
            // index must be below AnimTriggerNames.Length, which is 4 by default.
            AnimTriggerIds = new int[AnimTriggerNames.Length];
            for (int i = 0; i < AnimTriggerNames.Length; ++i)
            {
                AnimTriggerIds[i] = Animator.StringToHash(AnimTriggerNames[i]);
            }

            AnimIdleStateHash = Animator.StringToHash(AnimIdleStateName);

            // パーティクルターンオフ
            this.SubParticles = new ParticleSystem[Particles.Length][];
            // SubParticles[i] stays null for a null Particles slot, and every later loop checks
            // both before use.
            for (int i = 0; i < Particles.Length; ++i)
            {
                if (Particles[i] != null)
                {
                    // The true argument includes inactive children, so systems under disabled
                    // objects are caught as well.
                    this.SubParticles[i] = Particles[i].GetComponentsInChildren<ParticleSystem>(true);
                }

                if (Particles[i] != null)
                {
                    Particles[i].playOnAwake = false;
                }

                if (this.SubParticles[i] != null)
                {
                    for (int j = 0; j < this.SubParticles[i].Length; ++j)
                    {
                        this.SubParticles[i][j].playOnAwake = false;
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // カード演出中
            if (this.Animator.isActiveAndEnabled)
            {
                // On layer 0, any state other than the idle one counts as playing.
                this.isPlaying = this.Animator.GetCurrentAnimatorStateInfo(0).fullPathHash != AnimIdleStateHash ? true : false;
            }
            else
            {
                this.isPlaying = false;
            }

            // Once the Animator is seen outside idle, the pre-play flag has done its job and is
            // cleared.
            if (this.isPlaying)
            {
                this.isPrePlaying = false;
            }
        }

        public void Play(int index, Machikoro.CardViewModel card)
        {
            this.Root.SetActive(true);

            this.Animator.SetTrigger(AnimTriggerIds[index]);

            // Set so IsPlaying reports true at once. Update clears it when the Animator leaves
            // idle.
            this.isPrePlaying = true;
            this.isPlaying = false;

            Sprite image = ResourceManager.GetMagicCardDetailImage(card.Bid);
            this.CharaImage.overrideSprite = image;

            this.CardNameText.text = card.Name;
            this.CardHelpText.text = card.BattleHelp;
            // Both help text fields receive the same BattleHelp string.
            this.CardIconHelpText.text = card.BattleHelp;

            // All particle roots are deactivated first, so the playOnAwake values set below take
            // effect the next time a root is activated. This method does not reactivate any of
            // them.
            for (int i = 0; i < Particles.Length; ++i)
            {
                if (Particles[i] != null)
                {
                    Particles[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < Particles.Length; ++i)
            {
                // Only the set at the same position as index is armed. For example, index 2 arms
                // Particles[2] and its children and disarms every other set.
                var onEnablePlayId = (index == i ? true : false);

                if (Particles[i] != null)
                {
                    Particles[i].playOnAwake = onEnablePlayId;
                }

                if (this.SubParticles[i] != null)
                {
                    for (int j = 0; j < this.SubParticles[i].Length; ++j)
                    {
                        this.SubParticles[i][j].playOnAwake = onEnablePlayId;
                    }
                }
            }

            //　勝負演出中のサウンド再生
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);
        }
    }
}
