/*
 * Shows one character of an image font: a digit, plus or minus, taken from a sprite set in
 * ImageFontValueTextures. The set is the one containing the Image's starting override sprite.
 * Indices 0 to MaxValue are digits, MaxValue + 1 is plus and MaxValue + 2 is minus. Every public
 * entry point calls Setup first, since it may run before Awake. Colour comes from shared materials
 * and alpha from a private copy, while BatchUpdate drives a short scale pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class ImageFontValueDigit : EngineBehaviour
    {
        [SerializeField]
        private EMoneyDigit digit;

        /// <summary>
        /// Highest digit index; the plus and minus sprites follow it in the set.
        /// </summary>
        public int MaxValue = 9;

        private ResourceWrapper resource;
        private Sprite[] spriteList;

        /// <summary>
        /// Holds the value as passed to SetValue, before clamping.
        /// </summary>
        private int moneyValue;
        private bool isMinus;
        private bool isPlus; 

        public EMoneyDigit Digit { get { return digit; } }

        private Image image;
        private bool hasSetup;

        RectTransform rectTransform;
        Vector3 defaultScale;
        float scaleAnimScale;
        float scaleAnimTime;
        float scaleAnimRemainedTime;

        /// <summary>
        /// Per-digit copy made by SetAlpha so the shared material is not changed; SetColor drops
        /// it.
        /// </summary>
        private Material tempMaterial;
        private ImageFontValueMaterials Materials;

        void Awake()
        {
            this.Setup();
        }

        void Setup()
        {
            // Setup runs once; later calls return at once.
            if (this.hasSetup)
            {
                return;
            }
            this.hasSetup = true;

            this.Materials = ImageFontValueMaterials.Instance;

            this.rectTransform = this.GetComponentInChildren<RectTransform>(true);

            this.image = this.GetComponentInChildren<Image>(true);
            if (this.image != null)
            {
                // The sprite assigned in the prefab decides which set this digit uses.
                this.SetBaseSpriteList(this.image.overrideSprite.name);
            }
        }

        public void SetBaseSpriteList(string spriteName)
        {
            var textures = ImageFontValueTextures.Instance;
            this.spriteList = null;
            if (textures == null || textures.SpriteLists == null)
            {
                return;
            }
            
            for (int i = 0; i < textures.SpriteLists.Length; ++i)
            {
                for (int j = 0; j < textures.SpriteLists[i].Sprites.Length; ++j)
                {
                    // The first set that contains the name wins; spriteList stays null if no set
                    // does.
                    if (textures.SpriteLists[i].Sprites[j].name == spriteName)
                    {
                        this.spriteList = textures.SpriteLists[i].Sprites;
                        break;
                    }
                }
                if (this.spriteList != null)
                {
                    break;
                }
            }
        }

        public override void BatchUpdate()
        {
            this.updateScaleAnim();
        }

        #region Digit

        public void SetValue(int val)
        {
            this.Setup();

            this.moneyValue = val;
            this.isMinus = false;
            this.isPlus = false;

            // Out-of-range values show the nearest end: with MaxValue 9, 12 shows sprite 9 and -3
            // shows sprite 0.
            val = Mathf.Clamp(val, 0, this.MaxValue);
            this.image.sprite = this.spriteList[val];
        }

        public void SetMinus()
        {
            this.Setup();

            this.isMinus = true;
            this.isPlus = false;

            // A set without a minus sprite (fewer than MaxValue + 3 entries) leaves the image
            // unchanged, though the flags are still set.
            if (this.spriteList.Length <= this.MaxValue + 2)
            {
                return;
            }
            this.image.sprite = this.spriteList[this.MaxValue + 2];
        }

        public void SetPlus()
        {
            this.Setup();

            this.isMinus = false;
            this.isPlus = true;

            if (this.spriteList.Length <= this.MaxValue + 1)
            {
                return;
            }
            this.image.sprite = this.spriteList[this.MaxValue + 1];
        }

        public void SetColor(EFontValueColor color)
        {
            this.Setup();
            // The colour's enum value indexes the shared material array.
            this.image.material = this.Materials.Materials[(int)color];
            this.tempMaterial = null;
        }

        public void SetAlpha(float alpha)
        {
            this.Setup();
            if (this.tempMaterial == null)
            {
                // Copied once from the current material and reused until SetColor replaces it.
                this.tempMaterial = new Material(this.image.material);
            }
            Color col = this.tempMaterial.GetColor("_ColorWhite");
            col.a = alpha;
            this.tempMaterial.SetColor("_ColorWhite", col);
            this.image.material = this.tempMaterial;
        }

        public void PlayScaleAnim(float scale, float time, float delay)
        {
            this.Setup();
            var isUpdate = this.scaleAnimRemainedTime > 0.0f;
            // defaultScale is captured only when no pulse is running, so restarting mid-pulse
            // doesn't take the enlarged scale as the base.
            if(!isUpdate)
            {
                this.defaultScale = this.rectTransform.localScale;
            }

            this.scaleAnimScale = scale;
            this.scaleAnimTime = time;
            // The delay is folded into the remaining time. While it runs, the computed progress is
            // clamped to 0 and the scale stays at default.
            this.scaleAnimRemainedTime = time + delay;
        }

        private void updateScaleAnim()
        {
            this.Setup();
            if(this.scaleAnimRemainedTime > 0.0f)
            {
                this.scaleAnimRemainedTime -= Engine.GameDeltaTime;
                if (this.scaleAnimRemainedTime > 0.0f)
                {
                    var time = Mathf.Max(1.0f - this.scaleAnimRemainedTime / this.scaleAnimTime, 0.0f);
                    // Sine pulse rising from 1 to scaleAnimScale at mid-time and back. With scale
                    // 1.5, time 0.4 and delay 0.1, a remaining time of 0.2 gives progress 0.5 and
                    // scale 1.5.
                    var scale = 1.0f + (Mathf.Sin(Mathf.PI * time) * (this.scaleAnimScale - 1.0f));
                    this.rectTransform.localScale = this.defaultScale * scale;
                }
                else
                {
                    // Ends on the exact default scale rather than on the last computed value.
                    this.rectTransform.localScale = this.defaultScale;
                    this.scaleAnimRemainedTime = 0.0f;
                }
            }
        }

        #endregion
    }
}
