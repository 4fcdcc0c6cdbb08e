/*
 * Fills a card detail panel from a CardViewModel and runs its open and close cycle. SetCard stores
 * the card and runs the Setup helpers, which fill name, awaken rate, level, cost, dice, rarity and
 * type icon. It then shows either a 2D image or a freshly instantiated 3D model. ShowMenu or
 * ShowMenuForPresentation then activate the window, play the open animation, the effect, the model
 * clips and sounds. HideMenu or HideMenuForPresentation play a close state that HideRoutine polls
 * until OnWindowClosed destroys the model and deactivates the object. The Setup helpers share
 * isSimpleView and the current card, and SetCard also reads isMenuComplete to tell whether it is
 * swapping cards in an open panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Machikoro;



//
// カード詳細のベースクラス
//

namespace UI {
    /// <summary>
    /// ButtonClicked and Update override members of EngineInitializeBehaviour, which routes
    /// registered button clicks here.
    /// </summary>
    public class CardDetailBase : EngineInitializeBehaviour {
        public Text		NameLabel;
		public GameObject	CharaNameRoot;
		public Text			CharaMainNameLabel;
		public Text			CharaSubNameLabel;
        public Text		DetailLabel;
        public Text     DetailIconLabel;

        public GameObject   LevelRoot;
        public ImageFontValueRoot     LevelLabelNow;
        public ImageFontValueRoot     LevelLabelMax;

        public GameObject	CostLowPos;
        public GameObject	CostHighPos;
        public GameObject	CostRoot;
        public ImageFontValueRoot	CostLabel;
        public GameObject RarityBuildingRoot;
        public GameObject RarityCharaRoot;
        public RarityLabel RarityImage;
		public GameObject 	AwakenRoot;
		public Text		AwakenRate;

        public ButtonBase   CloseButton;
        public GameObject   SelectFrame;

        public DetailBG[]   DetailBGList;

        public GameObject	DiceSingle;
        public ImageFontValueDigit		DiceSingleValue;
        public GameObject	DiceWide;
        public ImageFontValueDigit		DiceWideLeftValue;
        public GameObject   DiceTilde;
		public GameObject   DicePlus;
        public ImageFontValueDigit		DiceWideRightValue;

        public GameObject NameRoot;

        public float DiceMaxScale = 1.0f;
        public float CostMaxScale = 1.0f;
        /// <summary>
        /// When true, the Setup helpers hide awaken, level, dice, rarity, type icon and (except for
        /// landmarks) cost; only SetBattleSimpleView changes it.
        /// </summary>
        bool isSimpleView = false;

        // 引数をスタックに置かないようにフィールドにしてある
        public bool ShowIcon = false;

        public GameObject ModelRoot;
		public Image BuildingImage;
		public Image CharacterImage;
        public ButtonBase FavoriteButton;
        public Image FavoriteImage;
        public Sprite FavoriteOn;
        public Sprite FavoriteOff;
        public GameObject NewIcon;
        public Animator NewAnim;
        /// <summary>
        /// Seconds the Back button stays blocked after a show. It is set to 0.7 in SetCard, counted
        /// down in Update only while a show is in progress, and zeroed by OnWindowClosed.
        /// </summary>
        public float NewWait { get; private set; }
        bool isNew = false;
        public Image TypeIcon;
        public Image TypeIconBG;
        public GameObject TypeIconBGControlPrefab;
        CardCategoryBGControl typeIconBGControl;
		public CardSizeRoot CardSize;
		public Animator EffectAnimation;
        /// <summary>
        /// Current card; null before the first SetCard or after ResetCardInfo, and all Setup
        /// helpers read this field rather than a parameter.
        /// </summary>
        Machikoro.CardViewModel card;

        public DetailRarityBG BGRarity;

        public Animator WindowAnimator;
		
		/// <summary>
		/// False from ShowMenu/ShowMenuForPresentation until OnWindowClosed, so it means "a show is
		/// in progress".
		/// </summary>
		private bool isMenuComplete = true;
		
		public bool IsShowFavoriteButton { get; private set; }

        public Machikoro.CardViewModel CardData { get { return card; } }
		
		//カードデータセットアップ
		public void SetCard(Machikoro.CardViewModel card, bool isNew)
		{
			// The card argument must be non-null because its members are read directly. playSound
			// is raised only when the UniqueId differs from the stored card, so re-setting the
			// same card stays silent unless the sound mode forces it.
			if (this.card == null || this.card.UniqueId != card.UniqueId)
			{
				playSound = true;
			}
			
			
            this.card = card;
			
			// A non-empty SubName switches from the single NameLabel to the two-part character
			// name layout.
			bool isCharaName = !string.IsNullOrEmpty(card.SubName);
			
            if (NameLabel != null)
            {
				NameLabel.gameObject.SetActive(!isCharaName);
                NameLabel.text = card.Name;
            }
			
			if (CharaNameRoot != null)
			{
				CharaNameRoot.SetActive(isCharaName);
			}
			
			if (CharaMainNameLabel != null)
			{
				CharaMainNameLabel.text = card.Name;
			}
			
			if (CharaSubNameLabel != null)
			{
				CharaSubNameLabel.text = card.SubName;
			}

            // this.card was assigned above, which these helpers need because they read the field,
            // not the parameter.
            SetupAwaken();
            DetailLabel.text = card.BattleHelp;
            DetailIconLabel.text = card.BattleHelp;

            SetupLevel();
            SetupCost();

            if (DetailBGList != null)
            {
                for (int i = 0; i < DetailBGList.Length; i++)
                {
                    DetailBGList[i].SetCard(card);
                }
            }

            SetupRarity();
            if (BGRarity != null)
            {
                BGRarity.SetCard(card);
            }

			SetupDice ();

            // The previous model is destroyed first so repeated SetCard calls never stack several
            // models under ModelRoot.
            if (modelObj != null)
            {
                GameObject.Destroy(modelObj);
                modelObj = null;
            }

            // Magic cards always use the cropped 2D image. Other cards use the 2D icon only when
            // ShowIcon is set, and otherwise get a 3D model.
            if(ShowIcon || card.IsMagicCard)
            {
                CharacterImage.gameObject.SetActive(card.IsMagicCard);
                BuildingImage.gameObject.SetActive(!card.IsMagicCard);

                if (card.IsMagicCard)
                {
                    CharacterImage.overrideSprite = ResourceManager.GetMagicCardCroppedImage(card.Bid);
                }
                else
                {
					BuildingImage.overrideSprite = ResourceManager.GetCardSizeIcon(card.Bid, 4, 3);
                }
            }
            else
            {
                CharacterImage.gameObject.SetActive(false);
                BuildingImage.gameObject.SetActive(false);

                GameObject prefab = ResourceManager.GetCardModelPrefab(card.Bid);

                modelObj = EngineBehaviour.InstantiatePrefab(prefab, ModelRoot, false);

                // Passing true includes inactive descendants, so parts that are switched on later
                // also sit on the UI layer.
                Transform[] transforms = modelObj.GetComponentsInChildren<Transform>(true);
                for (int i = 0; i < transforms.Length; i++)
                {
                    transforms[i].gameObject.layer = LayerMask.NameToLayer("UI");
                }

                BuildingControl control = modelObj.GetComponentInChildren<BuildingControl>(true);
                if (control != null)
                {
                    control.ShowFloor(true);
                    // Card-list panels pass 0 to SetToUIScale and every other panel passes 12.
                    control.SetToUIScale(IsCardList ? 0 : 12);
                    control.ToggleAmbientEffect(false);
					control.ToggleShadows(false);
                }

                Animation anim = modelObj.GetComponentInChildren<Animation>(true);
                if (anim != null)
                {
                    // If a show is already in progress, the new model only gets the looping clip
                    // queued. Otherwise its appear clip is stopped so ShowMenu can play appear and
                    // then loop later.
                    if (!isMenuComplete)
                    {
                        QueueModelAnim("loop");
                    }
                    else
                    {
                        StopModelAnim("appear");
                    }
                }
            }

            // Swapping cards in an open panel replays the rarity effect and the show sound, using
            // the sound mode stored by the last ShowMenu.
            if (!isMenuComplete)
            {
                PlayEffectAnimation();
                PlayShowSound();
            }

            if (NewIcon != null)
            {
                this.isNew = isNew;
                NewIcon.SetActive(isNew);
                // The wait is reset to 0.7 whenever the panel has a NewIcon, even for cards that
                // are not new.
                NewWait = 0.7f;
            }

            UpdateFavorite();

            SetupTypeIcon();
			


			if (card != null
				&& CardSize != null)
			{
				// The footprint display is hidden for battle panels and for landmark and magic
				// cards.
				CardSize.gameObject.SetActive(
					!IsBattleCard
					&& !card.IsLandmarkCard
					&& !card.IsMagicCard);

                // The footprint is taken from the town width and depth, e.g. a 2×1 building passes
                // 2 and 1.
                int card_size_width  = card.Town.Width;
                int card_size_height = card.Town.Depth;
				CardSize.SetCardSize(card_size_width, card_size_height);
			}

			
		}

		private void SetupAwaken()
		{
            if (AwakenRoot == null || card == null)
            {
                return;
            }

            var recipe = ResourceManager.CardEvolveRecipeDatabase.GetRecipe(card.Id);
			// The awaken rate appears only for magic cards that have an evolve recipe and only
			// outside simple view.
			bool isDispAwaken = card.IsMagicCard && recipe != null && !isSimpleView;
            // After SetActiveAwaken(false), the root is left off, but the text below is still
            // refreshed.
            if(!IsDisableViewAwaken){
                AwakenRoot.SetActive(isDispAwaken);
            }
			
			if (isDispAwaken)
			{
				// "0.##" keeps up to two decimals and drops trailing zeros, e.g. 12.5 gives "12.5"
				// and 3.0 gives "3", and that string fills the CardAwakenRate text format.
				string	format_text = ResourceManager.CommonTextTable.GetFormatText("CardAwakenRate", string.Format("{0:0.##}", card.AwakenRate));
				AwakenRate.text = format_text;
			}
		}

        public bool IsDisableViewAwaken { get; private set; }
        /// <summary>
        /// The flag is stored before the null check, so later SetCard and SetBattleSimpleView calls
        /// respect it even if AwakenRoot is missing now.
        /// </summary>
        public void SetActiveAwaken(bool isActive){
            IsDisableViewAwaken = !isActive;
            if (AwakenRoot == null)
            {
                return;
            }

            if(isActive){
                SetupAwaken();
            }else{
                AwakenRoot.SetActive(false);
            }
        }

		private void SetupLevel()
		{
			if (card == null)
			{
				return;
			}
			// Level is hidden for landmark and magic cards and in simple view.
			bool isDispLevel = !card.IsLandmarkCard && !card.IsMagicCard && !isSimpleView;
			LevelRoot.SetActive(isDispLevel);
			
			if (isDispLevel)
			{
                if (LevelLabelNow != null)
                {
                    LevelLabelNow.SetValue(card.Level);
                }

                if (LevelLabelMax != null)
                {
                    LevelLabelMax.SetValue(card.MaxLevel);
                }
			}
		}

		void SetupCost()
		{
			if (CostRoot == null || card == null)
			{
				return;
			}
			
			// Cost is shown only for non-magic battle cards. Simple view then hides it for
			// everything except landmarks, e.g. a landmark battle card keeps its cost in simple
			// view.
			bool canDispCost = card.IsBattleCard && !card.IsMagicCard;
			if (isSimpleView && !card.IsLandmarkCard)
			{
				canDispCost = false;
			}

			CostRoot.SetActive(canDispCost);

			if (canDispCost)
			{
                CostLabel.SetValue(card.BattlePrice);
                CostLabel.gameObject.SetActive(true);

                if (CostLowPos != null && CostHighPos != null)
                {
                    // Reparenting with worldPositionStays false makes the cost take the anchor's
                    // local placement: landmarks go to the high anchor, others to the low one.
                    if (card.IsLandmarkCard)
                    {
                        CostRoot.transform.SetParent(CostHighPos.transform, false);
                    }
                    else
                    {
                        CostRoot.transform.SetParent(CostLowPos.transform, false);
                    }
                }
			}
		}

        /// <summary>
        /// Only the number changes here; whether the cost is visible stays as SetupCost left it.
        /// </summary>
        public void SetCost(int price){
            if (CostLabel == null)
            {
                return;
            }

            CostLabel.SetValue(price);
        }

		void SetupDice()
		{
			// Dice are hidden when the card has no positive minimum dice value or in simple view.
			if(card != null && card.Battle.DiceValueMin > 0 && !isSimpleView)
			{
				// Width takes precedence over DiceValueMax. For example min 3 and Width 2 show 3,
				// a plus sign and 4, since the right value is min + Width - 1.
				if(card.Battle.Width > 1)
				{
					DiceSingle.gameObject.SetActive(false);
					DiceWide.gameObject.SetActive(true);
					DiceWideLeftValue.SetValue(card.Battle.DiceValueMin);
					DiceTilde.SetActive(false);
					DicePlus.SetActive(true);
					DiceWideRightValue.SetValue(card.Battle.DiceValueMin + card.Battle.Width - 1);
					
				}
				else if(card.Battle.DiceValueMin != card.Battle.DiceValueMax)
				{
					DiceSingle.gameObject.SetActive(false);
					DiceWide.gameObject.SetActive(true);
					DiceWideLeftValue.SetValue(card.Battle.DiceValueMin);
					DiceTilde.SetActive(true);
					DicePlus.SetActive(false);
					DiceWideRightValue.SetValue(card.Battle.DiceValueMax);
				}
				else
				{
					// Equal min and max show one number on the single dice badge.
					DiceSingle.gameObject.SetActive(true);
					DiceWide.gameObject.SetActive(false);
					DiceSingleValue.SetValue(card.Battle.DiceValueMin);
				}
			}
			else
			{
				DiceSingle.gameObject.SetActive(false);
				DiceWide.gameObject.SetActive(false);
			}
		}

		private void SetupRarity()
		{
			if (RarityImage == null || card == null)
			{
				return;
			}
            // Rarity is hidden for landmarks and in simple view.
            bool isRarity = card.Type != Machikoro.CardType.Landmark && !isSimpleView;
            RarityImage.gameObject.SetActive(isRarity);

			if (isRarity)
			{
			    RarityImage.SetRarity(card.Rarity);
                // Magic cards and cards without dice put the rarity under the character anchor,
                // and buildings with dice put it under the building anchor.
                if (card.Type == Machikoro.CardType.Magic || card.Battle.DiceValueMin <= 0)
                {
                    RarityImage.transform.SetParent(RarityCharaRoot.transform, false);
                }
                else
                {
                    RarityImage.transform.SetParent(RarityBuildingRoot.transform, false);
                }
			}
		}

        private void SetupTypeIcon(){
            if (TypeIcon == null || card == null)
            {
                return;
            }
            
            // The icon is hidden when the category has no sprite or in simple view.
            Sprite icon_sprite = ResourceManager.GetCategoryIcon(card.Category);
            if (icon_sprite != null && !isSimpleView)
            {
                TypeIcon.overrideSprite = icon_sprite;
                TypeIcon.gameObject.SetActive(true);
            }
            else
            {
                TypeIcon.gameObject.SetActive(false);
            }

            // The background control is created lazily; if TypeIconBG or the prefab is missing it
            // stays null and the background sprite is left unchanged.
            if (typeIconBGControl == null)
            {
                SetupTypeIconBGControl();
            }

            if (TypeIconBG != null && typeIconBGControl != null)
            {
                TypeIconBG.overrideSprite = typeIconBGControl.GetBGSprite(card.Type);
            }
        }

        private void SetupTypeIconBGControl(){
            if (typeIconBGControl == null && TypeIconBG != null && TypeIconBGControlPrefab != null)
            {
                // The control is instantiated as a child of TypeIconBG and only its
                // CardCategoryBGControl component is kept.
                GameObject instance = EngineBehaviour.InstantiatePrefab(TypeIconBGControlPrefab, TypeIconBG.gameObject, true);
                typeIconBGControl = instance.GetComponent<CardCategoryBGControl>();
            }
        }

        /// <summary>
        /// Scales all three axes equally, unlike SetMaxScaleValues, which keeps Z at 1.
        /// </summary>
        public void SetModelRootScale(float scale){
            if (ModelRoot == null)
            {
                return;
            }

            ModelRoot.transform.localScale = new Vector3(scale, scale, scale);
        }
		
		/// <summary>
		/// Toggles the 2D image that matches the card type. A magic card whose CharacterImage is
		/// unassigned falls through to BuildingImage.
		/// </summary>
		public void SetIconVisible(bool set)
		{
			if (card == null)
			{
				return;
			}
			
            if(card.IsMagicCard && CharacterImage != null)
            {
                CharacterImage.gameObject.SetActive(set);
            }
            else if (BuildingImage != null)
            {
                BuildingImage.gameObject.SetActive(set);
            }
		}

		/// <summary>
		/// This reads card without a null check, so SetCard must have run first.
		/// </summary>
		public void ShowDeckInfo(bool set)
		{
			if (CardSize != null)
			{
				CardSize.gameObject.SetActive(set && !card.IsLandmarkCard);
			}
		}

        /// <summary>
        /// Z stays 1 so only the flat X/Y size of the dice badges and cost changes.
        /// </summary>
        public void SetMaxScaleValues(float diceScale, float costScale){
            Vector3 diceScaleVec = new Vector3(diceScale, diceScale, 1.0f);
            DiceSingle.transform.localScale 	= diceScaleVec;
            DiceWide.transform.localScale		= diceScaleVec;

            Vector3 costScaleVec = new Vector3(costScale, costScale, 1.0f);
            CostRoot.transform.localScale		= costScaleVec;
        }
		
		/// <summary>
		/// Only hides the cost root; a later SetupCost call (SetCard or SetBattleSimpleView) can
		/// show it again.
		/// </summary>
		public void SetTeamCardVisibleInfo()
		{
			CostRoot.SetActive(false);
		}
		
		/// <summary>
		/// The model-animation helpers silently do nothing when there is no model, no Animation
		/// component or no clip of that name.
		/// </summary>
		void PlayModelAnim(string animName)
		{
			if (modelObj == null)
			{
				return;
			}
			
			Animation anim = modelObj.GetComponentInChildren<Animation>(true);

			if (anim == null || anim.GetClip(animName) == null)
			{
				return;
			}

            // PlayNow starts the clip at once, which QueueModelAnim can then follow with
            // CompleteOthers.
            anim.PlayQueued(animName, QueueMode.PlayNow);
		}
		
		void StopModelAnim(string animName)
		{
			if (modelObj == null)
			{
				return;
			}
			
			Animation anim = modelObj.GetComponentInChildren<Animation>(true);

			if (anim == null || anim.GetClip(animName) == null)
			{
				return;
			}

			anim.Stop(animName);
		}

		void QueueModelAnim(string animName)
		{
			if (modelObj == null)
			{
				return;
			}
			
			Animation anim = modelObj.GetComponentInChildren<Animation>(true);

			if (anim == null || anim.GetClip(animName) == null)
			{
				return;
			}

			anim.PlayQueued(animName, QueueMode.CompleteOthers);
		}

        /// <summary>
        /// Read by PlayShowSound: None plays nothing, Anytime and Result play even without a card
        /// change, and BattleOpen skips system sound 3.
        /// </summary>
        public enum SoundMode {
            None        = 0,
            Normal      = 1,
            BattleOpen  = 2,
            Result      = 3,
            Anytime     = 4,
        }
        public void ShowMenu(SoundMode mode = SoundMode.Normal){
            // Cancels a pending close, so a HideRoutine started earlier cannot deactivate the
            // window that is being reopened.
            StopCoroutine("HideRoutine");
			
			isMenuComplete = false;
			
            gameObject.SetActive(true);
            if (WindowAnimator != null && !IsBattleCard)
            {
                // Rebind resets the Animator so the open state starts from its first frame even
                // after an interrupted close.
                WindowAnimator.Rebind();
                WindowAnimator.Play(AnimationNameHash_BuildingDetailWindowOppen);

				// Other common UI is turned off here and turned back on in OnWindowClosed.
				if (DisableOtherUI)
				{
                    UIManager.Instance.SetUIEnableState(EUITag.Common_UI, false);
				}
            }
			
            PlayEffectAnimation();

            if (modelObj != null)
            {
                PlayModelAnim("appear");
                QueueModelAnim("loop");
            }

            // The NEW icon animation runs only for non-battle panels showing a new card, and
            // Result mode adds system sound 10.
            if (isNew && NewAnim != null && !IsBattleCard)
            {
                NewAnim.Play(AnimationNameHash_IconNewGacha);
                if (mode == SoundMode.Result)
                {
                    AudioManager.PlaySystemSound(10, 1f, false);
                }
            }


            // The mode is stored before PlayShowSound reads it, and later SetCard calls reuse it
            // when swapping cards in an open panel.
            soundMode = mode;

            PlayShowSound();
			
            if (FavoriteButton != null)
            {
                // The favorite button is registered again on every show, in addition to the
                // registration in Awake.
                RegisterButton(FavoriteButton);
            }
        }

        SoundMode soundMode = SoundMode.None;
        bool playSound = false;

        private void PlayShowSound()
        {

            // Trace: Normal with an unchanged card returns here; Normal with a new card plays
            // sounds 3 then 1; BattleOpen with a new card plays only 1; Result or Anytime play
            // regardless of playSound.
            bool playExceptSelect = soundMode == SoundMode.Anytime || soundMode == SoundMode.Result;
            if (!playExceptSelect && !playSound)
            {
                return;
            }

            // playSound is cleared before the None check, so a None show still consumes a pending
            // card change.
            playSound = false;

            if (soundMode == SoundMode.None) {
                return;
            }

            if (soundMode != SoundMode.BattleOpen)
            {
                AudioManager.PlaySystemSound(3, 1f, false);
            }
            AudioManager.PlaySystemSound(1, 1f, false);
        }

        /// <summary>
        /// With card null, the next SetCard counts as a card change and raises playSound.
        /// </summary>
        public void ResetCardInfo(){
            card = null;
        }

        public void ShowSelectFrame(bool set){
            SelectFrame.SetActive(set);
        }

        /// <summary>
        /// Destroys the parts that battle panels do not use and nulls the fields, so the null
        /// checks in other methods skip them afterwards.
        /// </summary>
        public void DeleteObjectsForBattleCard(){
            if (ModelRoot != null)
            {
                DestroyObject(ModelRoot);
                ModelRoot = null;
            }

            if (EffectAnimation != null)
            {
                DestroyObject(EffectAnimation.gameObject);
                EffectAnimation = null;
            }

            if (CardSize != null)
            {
                DestroyObject(CardSize.gameObject);
                CardSize = null;
            }

            if (FavoriteButton != null)
            {
                DestroyObject(FavoriteButton.gameObject);
                FavoriteButton = null;
            }

            if (CloseButton != null)
            {
                DestroyObject(CloseButton.gameObject);
                CloseButton = null;
            }

            if (NewIcon != null){
                DestroyObject(NewIcon);
                NewIcon = null;
            }
        }

        /// <summary>
        /// Battle panels skip window animations, the NEW animation and favorite setup in Awake, and
        /// always hide the footprint.
        /// </summary>
        public bool IsBattleCard;

        /// <summary>
        /// Selects the UI scale passed to BuildingControl in SetCard.
        /// </summary>
        public bool IsCardList;

        /// <summary>
        /// The Setup helpers are rerun on the current card so the switch takes effect at once.
        /// DetailLabel and NameRoot must be assigned.
        /// </summary>
        public void SetBattleSimpleView(bool set){
            isSimpleView = set;
            
            DetailLabel.gameObject.SetActive(!set);

            SetupAwaken();
            SetupLevel();
            SetupCost();
            SetupRarity();
            SetupDice();
            SetupTypeIcon();

            NameRoot.SetActive(!set);
        }
		
		public bool ShowingForPresentation { get { return showingForPresentation; } }
		
        public bool DisableOtherUI;
		
        /// <summary>
        /// Hashes use the full "Base Layer." path so they match fullPathHash, which HideRoutine
        /// compares against.
        /// </summary>
        private static readonly int AnimationNameHash_BuildingDetailWindowOppen = Animator.StringToHash("Base Layer.BuildingDetailWindowOppen") ;
        private static readonly int AnimationNameHash_IconNewGacha = Animator.StringToHash("Base Layer.IconNewGacha") ;
		
        /// <summary>
        /// Unlike ShowMenu, this does no Rebind, plays the battle-in state, skips the NEW icon and
        /// favorite registration, and always plays system sound 3.
        /// </summary>
        public void ShowMenuForPresentation()
        {
			showingForPresentation = true;
            StopCoroutine("HideRoutine");

			isMenuComplete = false;
			
            gameObject.SetActive(true);
            if (WindowAnimator != null && !IsBattleCard)
            {
                WindowAnimator.Play(AnimationNameHash_BuildingDetailWindowBattleIn);

				if (DisableOtherUI)
				{
                    UIManager.Instance.SetUIEnableState(EUITag.Common_UI, false);
				}
            }

            PlayEffectAnimation();

            if (modelObj != null)
            {
                PlayModelAnim("appear");
                QueueModelAnim("loop");
            }
			
			AudioManager.PlaySystemSound(3, 1f, false);
        }

        private static readonly int AnimationNameHash_BuildingDetailWindowClose = Animator.StringToHash("Base Layer.BuildingDetailWindowClose") ;
        private static readonly int AnimationNameHash_BuildingDetailWindowBattleIn = Animator.StringToHash("Base Layer.BuildingDetailWindowBattleIn") ;
        private static readonly int AnimationNameHash_BuildingDetailWindowBattleOut = Animator.StringToHash("Base Layer.BuildingDetailWindowBattleOut") ;

        /// <summary>
        /// An already inactive panel is left alone. Immediate hides, battle panels and panels
        /// without an Animator close at once.
        /// </summary>
        public void HideMenu(bool immediate)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (!immediate && WindowAnimator != null && !IsBattleCard)
            {
                WindowAnimator.Play(AnimationNameHash_BuildingDetailWindowClose);
                StartCoroutine("HideRoutine", AnimationNameHash_BuildingDetailWindowClose);
            }
            else
            {
                OnWindowClosed();
            }

            // After an immediate close, OnWindowClosed has already destroyed the model, so "avoid"
            // plays only during an animated close.
            if (modelObj != null)
            {
                PlayModelAnim("avoid");
            }
			
			// The close sound plays in both the animated and the immediate case.
			AudioManager.PlaySystemSound(2, 1f, false);

        }
		
		bool showingForPresentation = false;
		
        public void HideMenuForPresentation()
        {
			// The flag is cleared before the active check so it resets even if the panel is
			// already hidden.
			showingForPresentation = false;
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (WindowAnimator != null && !IsBattleCard)
            {
                WindowAnimator.Play(AnimationNameHash_BuildingDetailWindowBattleOut);
                StartCoroutine("HideRoutine", AnimationNameHash_BuildingDetailWindowBattleOut);
            }
            else
            {
                OnWindowClosed();
            }

            if (modelObj != null)
            {
                PlayModelAnim("avoid");
            }

        }

        /// <summary>
        /// Started by name so StopCoroutine("HideRoutine") in the show methods can cancel it.
        /// </summary>
        public IEnumerator HideRoutine(int animNameHash)
        {
            // The first wait gives the Animator time to enter the close state before its hash is
            // compared.
            yield return new WaitForSeconds(0.1f);

            // Polls every 0.1 s on layer 0 and closes once the Animator has left the given state.
            while (WindowAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == animNameHash)
            {
                yield return new WaitForSeconds(0.1f);
            }

            OnWindowClosed();
        }
        private static readonly int AnimationNameHash_CardListDetailEffectSSS = Animator.StringToHash("Base Layer.CardListDetailEffectSSS") ;
        private static readonly int AnimationNameHash_CardListDetailEffectSS = Animator.StringToHash("Base Layer.CardListDetailEffectSS") ;
        private static readonly int AnimationNameHash_CardListDetailEffectS = Animator.StringToHash("Base Layer.CardListDetailEffectS") ;
        private static readonly int AnimationNameHash_CardListDetailEffectA = Animator.StringToHash("Base Layer.CardListDetailEffectA") ;
        private static readonly int AnimationNameHash_CardListDetailEffectNone = Animator.StringToHash("Base Layer.CardListDetailEffectNone") ;

        /// <summary>
        /// The effect appears only when a card and a 3D model both exist, so 2D-image panels hide
        /// it.
        /// </summary>
        public void PlayEffectAnimation()
        {
            if (EffectAnimation == null)
            {
                return;
            }

            if (CardData == null || modelObj == null)
            {
                EffectAnimation.gameObject.SetActive(false);
                return;
            }

            EffectAnimation.gameObject.SetActive(true);

            // Landmarks always play the no-effect state, whatever their rarity.
            if (CardData.Type == Machikoro.CardType.Landmark) { //ランドマークの時エフェクトなしタイプ
                EffectAnimation.Play(AnimationNameHash_CardListDetailEffectNone);
                return;
            }
            // SSS, SS, S and A each have their own state; any other rarity plays the no-effect
            // state.
            switch (CardData.Rarity)
            {
                case Machikoro.CardRarity.SSS:
                    EffectAnimation.Play(AnimationNameHash_CardListDetailEffectSSS);
                    break;
                case Machikoro.CardRarity.SS:
                    EffectAnimation.Play(AnimationNameHash_CardListDetailEffectSS);
                    break;
                case Machikoro.CardRarity.S:
                    EffectAnimation.Play(AnimationNameHash_CardListDetailEffectS);
                    break;
                case Machikoro.CardRarity.A:
                    EffectAnimation.Play(AnimationNameHash_CardListDetailEffectA);
                    break;
                default:
                    EffectAnimation.Play(AnimationNameHash_CardListDetailEffectNone);
                    break;
            }
        }

        /// <summary>
		/// メニュー完了
		/// </summary>
        public void OnWindowClosed()
        {
			// Marking completion first makes IsMenuComplete true and stops the NewWait countdown
			// in Update.
			isMenuComplete = true;
			
            //多分これだけでTextureとかも消してくれる
            if (modelObj != null)
            {
                GameObject.Destroy(modelObj);
                modelObj = null;
            }

			// Turns back on the common UI that ShowMenu or ShowMenuForPresentation turned off.
			if (DisableOtherUI)
			{
                UIManager.Instance.SetUIEnableState(EUITag.Common_UI, true);
            }

            // Clears any leftover wait; SetCard sets it again for the next card.
            NewWait = 0.0f;
            gameObject.SetActive(false);
        }
		
		
        public void SetShowFavoriteButton(bool set){
            IsShowFavoriteButton = set;
            UpdateFavorite();
        }

        /// <summary>
        /// Returns whether the button ended up visible. It is hidden first, then shown only when
        /// display is enabled and the client's card with this UniqueId exists and has the same Bid.
        /// </summary>
        public bool UpdateFavorite()
        {
            if (FavoriteButton == null)
            {
                return false;
            }

            FavoriteButton.gameObject.SetActive(false);

            if(!IsShowFavoriteButton){
                return false;
            }

            if (card != null)
            {
                Machikoro.CardViewModel fmCard = Machikoro.MachikoroClient.ViewModel.GetCard(card.UniqueId);
                if (fmCard != null && fmCard.Bid == card.Bid)
                {
                    FavoriteButton.gameObject.SetActive(true);
                    FavoriteImage.sprite = card.IsFavorite ? FavoriteOn : FavoriteOff;
                    return true;
                }
            }

            return false;
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            // Back is always consumed, but it closes only once NewWait has run out.
            if (buttonPressed.ButtonID == EButtonID.Common_Back)
            {
                if (NewWait <= 0.0f)
                {
                    HideMenu(false);
                }
                return true;
            }
            else if (buttonPressed.ButtonID == EButtonID.Building_Favorite)
            {
                if (card != null)
                {

                    Machikoro.CardViewModel cardVm = card;
                    // The flag is flipped on the shared view model first so UpdateFavorite draws
                    // the new state.
                    cardVm.IsFavorite = !cardVm.IsFavorite;

                    // The sound and the protect request happen only when UpdateFavorite shows the
                    // button, i.e. the card was found in the client's card list.
                    if (UpdateFavorite())
                    {
                        AudioManager.PlaySystemSound(604, 1f, false);

                        if (cardVm.IsFavorite)
                        {
                            var api = new WebApi.CardsCardIdProtectOn(cardVm.UniqueId);
                            UiScene.AppUiSceneView.ExecWebApi(api, UiSceneManager.Instance.TopSceneId, true);
                            // The stats counter goes up only when a card is marked, never when it
                            // is unmarked.
                            Machikoro.MachikoroClient.ViewModel.Stats.FavoriteSetCount += 1;
                        }
                        else
                        {
                            var api = new WebApi.CardsCardIdProtectOff(cardVm.UniqueId);
                            UiScene.AppUiSceneView.ExecWebApi(api, UiSceneManager.Instance.TopSceneId, true);
                        }
                    }
                }
                return true;
            }
            // Any other button ID is reported as not handled.
            return false;
        }

        /// <summary>
        /// An inactive panel counts as complete whatever the flag says.
        /// </summary>
        public bool IsMenuComplete
        {
            get
            {
                if (!gameObject.activeInHierarchy)
                {
                    return true;
                }

                return isMenuComplete;
            }
        }

        protected override void Update()
        {
            base.Update();

            // Counts down in game time only while a show is in progress, e.g. 0.7 s at about
            // 0.0167 s per frame lasts roughly 42 frames.
            if (NewWait > 0.0f && !isMenuComplete)
            {
                NewWait -= Engine.GameDeltaTime;
            }
        }
        /// <summary>
        /// モデルオブジェクト
        /// </summary>
        private GameObject modelObj;

       
        /// <summary>
        /// Non-battle panels enable and register the favorite button. CloseButton starts hidden,
        /// and the type-icon background control is created early when possible.
        /// </summary>
        private void Awake()
        {
            if (!IsBattleCard)
            {
                // No card is set yet, so UpdateFavorite leaves the button hidden until SetCard.
                SetShowFavoriteButton(true);
                if (FavoriteButton != null)
                {
                    RegisterButton(FavoriteButton);
                }
            }

            if (CloseButton != null)
            {
                CloseButton.gameObject.SetActive(false);
            }

            SetupTypeIconBGControl();

        }
    }
}
