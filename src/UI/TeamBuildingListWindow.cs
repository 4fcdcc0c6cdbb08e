/*
 * Shows the team building list and a set of buff gauges. SetData sorts the caller's card list in
 * place and hands it to the building list. It then totals each buff from the player's base income,
 * the effects of cards with level above zero and the deck's bonuses, and feeds one gauge per buff.
 * ShowMenu and HideMenu play the In and Out animations. Hiding deactivates the object once the Out
 * clip finishes, and showing stops any pending hide.
 */
namespace UI
{
    public class TeamBuildingListWindow : EngineBehaviour
    {
		/// <summary>
		/// Each value indexes effectValues, supportAddedValues and BuffList together, so the order
		/// here must match the gauge order; Num is the count.
		/// </summary>
		public enum EBuffType
		{
			Income = 0,
			InitialCoin,
            BlueBonus,
            GreenBonus,
            RedBonus,
            PurpleBonus,
            HeartBonus,
            StaminaBonus,
            GoldBonus,
            ExpBonus,
            Num
		}
		
        public UnityEngine.Animator Animation;

        public TeamBuildingBuff[] BuffList;
        public TeamBuildingList BuildingList;

        System.Collections.Generic.List<Machikoro.TeamCardViewModel> TeamCardList;
		Machikoro.DeckViewModel Deck;

        /// <summary>
        /// The list passed in is reordered in place, so the caller sees the sorted order too.
        /// Sorting runs before Setup so the building list is given the sorted order.
        /// </summary>
        public void SetData(System.Collections.Generic.List<Machikoro.TeamCardViewModel> teamCardList, Machikoro.DeckViewModel deck)
        {
            TeamCardList = teamCardList;
			Deck = deck;

            SortCardList();

            BuildingList.Setup(TeamCardList);
            BuildingList.ResetList();

			// effectValues holds the total shown on each gauge and supportAddedValues only the
			// part from team cards; both start at zero.
			int[] effectValues = new int[(int)EBuffType.Num];
			int[] supportAddedValues = new int[(int)EBuffType.Num];

            // プレイヤーの基本値を設定する
            var vm = Machikoro.MachikoroClient.ViewModel;
            effectValues[(int)EBuffType.Income] = vm.PlayerInfo.TurnIncome;// チームカード以外の加算値
            effectValues[(int)EBuffType.InitialCoin] = vm.PlayerInfo.InitialIncome;// チームカード以外の加算値

			for( int i = 0; i < TeamCardList.Count; ++i )
			{
				if( TeamCardList[i].Level <= 0 ) {
					continue;
				}

				// A card whose support effect matches a case below hits continue and skips the
				// team-effect switch, so only cards without a matching support effect reach it.
				var Effect = TeamCardList[i].ReferenceCard.Battle.Effect;
				var Param = TeamCardList[i].ReferenceCard.Battle.EffectParam;
				switch( Effect.SupportEffect ) {
					case Machikoro.CardSupportEffect.InitialCoinBonus:
						supportAddedValues[(int)EBuffType.InitialCoin] += Param.Income;
						continue;
					case Machikoro.CardSupportEffect.TurnIncomeBonus:
						supportAddedValues[(int)EBuffType.Income] += Param.Income;
                        continue;
                    case Machikoro.CardSupportEffect.BlueIncomeBonus:
                        supportAddedValues[(int)EBuffType.BlueBonus] += Param.Values[0];
                        continue;
                    case Machikoro.CardSupportEffect.GreenIncomeBonus:
                        supportAddedValues[(int)EBuffType.GreenBonus] += Param.Values[0];
                        continue;
                    case Machikoro.CardSupportEffect.RedIncomeBonus:
                        supportAddedValues[(int)EBuffType.RedBonus] += Param.Values[0];
                        continue;
                    case Machikoro.CardSupportEffect.PurpleIncomeBonus:
                        supportAddedValues[(int)EBuffType.PurpleBonus] += Param.Values[0];
                        continue;

                }
				switch( Effect.TeamEffect ) {
					case Machikoro.CardTeamEffect.HeartBonus:
						supportAddedValues[(int)EBuffType.HeartBonus] += Param.Values[0];
						break;
                    case Machikoro.CardTeamEffect.StaminaBonus:
						supportAddedValues[(int)EBuffType.StaminaBonus] += Param.Values[0];
						break;
                    case Machikoro.CardTeamEffect.GoldBonus:
						supportAddedValues[(int)EBuffType.GoldBonus] += Param.Values[0];
						break;
                    case Machikoro.CardTeamEffect.ExpBonus:
						supportAddedValues[(int)EBuffType.ExpBonus] += Param.Values[0];
						break;
				}
			}

			// チームコインは合計値なのでまとめる 
			effectValues[(int)EBuffType.Income] += supportAddedValues[(int)EBuffType.Income];
			effectValues[(int)EBuffType.InitialCoin] += supportAddedValues[(int)EBuffType.InitialCoin];
			

			// デッキによる加算値 
			if(Deck != null)
			{
				effectValues[(int)EBuffType.Income]    += vm.GetDeckTurnIncome(deck);
				effectValues[(int)EBuffType.InitialCoin]        += vm.GetDeckInitialIncome(deck);

                // Colour bonuses are assigned rather than added, and only when a deck is given.
                // Example: cards adding 10 and 5 to blue plus a deck blue bonus of 20 give a blue
                // total of 35.
                effectValues[(int)EBuffType.BlueBonus] = supportAddedValues[(int)EBuffType.BlueBonus] + vm.GetDeckBlueIncomeBonus(deck);
                effectValues[(int)EBuffType.GreenBonus] = supportAddedValues[(int)EBuffType.GreenBonus] + vm.GetDeckGreenIncomeBonus(deck);
                effectValues[(int)EBuffType.RedBonus] = supportAddedValues[(int)EBuffType.RedBonus] + vm.GetDeckRedIncomeBonus(deck);
                effectValues[(int)EBuffType.PurpleBonus] = supportAddedValues[(int)EBuffType.PurpleBonus] + vm.GetDeckPurpleIncomeBonus(deck);

			}
			
			// ゲージ初期化 
            for (int i = 0; i < BuffList.Length; ++i)
            {
                // Gauges beyond Num are hidden; the rest get the team-card part, the total, and
                // whether to show it as a percentage.
                if (i >= effectValues.Length) {
                    BuffList[i].SetVisible(false);
                    continue;
                }
                BuffList[i].SetVisible(true);
                BuffList[i].Setup(supportAddedValues[i], effectValues[i], IsPercent((EBuffType)i));
            }
			
        }
	
		
		/// -----------------------------------------------
        private bool IsPercent(EBuffType type)
        {
            // Every bonus type counts as a percentage; Income and InitialCoin fall through to
            // false and show as flat coin amounts.
            switch(type)
            {
				case EBuffType.BlueBonus:
				case EBuffType.GreenBonus:
				case EBuffType.RedBonus:
				case EBuffType.PurpleBonus:
				case EBuffType.HeartBonus:
				case EBuffType.StaminaBonus:
				case EBuffType.GoldBonus:
				case EBuffType.ExpBonus:
					return true;
            }

            return false;
        }

		/// -----------------------------------------------
		private void SortCardList()
		{
			// Reorders TeamCardList with cards of level above zero first and then level-zero
			// cards, each group by ascending SortKey through insertion. A card goes before the
			// first strictly larger key, so equal keys keep their original order. For example,
			// enabled keys 3, 1, 3 become 1, 3, 3.
			if( TeamCardList == null ) {
				return;
			}
			
            var enableList = new System.Collections.Generic.List<Machikoro.TeamCardViewModel>();
            var disableList = new System.Collections.Generic.List<Machikoro.TeamCardViewModel>();

			for (int i = 0; i < TeamCardList.Count; i++)
            {
                if (TeamCardList[i].Level > 0) {
					enableList.Add(TeamCardList[i]);
                }
                else {
					disableList.Add(TeamCardList[i]);
				}
            }

			// レベル1以上
			TeamCardList.Clear();
			for(int i = 0; i < enableList.Count; ++i) {
				var added = false;
				for(int j = 0; j < TeamCardList.Count; ++j) {
					if(enableList[i].ReferenceCard.SortKey < TeamCardList[j].ReferenceCard.SortKey) {
						TeamCardList.Insert( j, enableList[i] );
						added = true;
						break;
					}
				}
				if( ! added ){
					TeamCardList.Add( enableList[i] );
				}
			}
			
			int enableListNum = TeamCardList.Count;
			// レベル0
			for(int i = 0; i < disableList.Count; ++i) {
				var added = false;
				// Starting at enableListNum keeps level-zero cards from being compared with, or
				// inserted among, the enabled ones.
				for(int j = enableListNum; j < TeamCardList.Count; ++j) {
					if(disableList[i].ReferenceCard.SortKey < TeamCardList[j].ReferenceCard.SortKey) {
						TeamCardList.Insert( j, disableList[i] );
						added = true;
						break;
					}
				}
				if( ! added ){
					TeamCardList.Add( disableList[i] );
				}
			}
			
		}

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowMenu()
        {
            // 前のアニメーション完了待ち暫定回避 
            StopCoroutine("HideRoutine");

            gameObject.SetActive(true);
            Animation.Play("In");
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HideMenu()
        {
			// すでに非表示なら何もしない
			if( ! IsShowing() ) {
				return;
			}
			
            Animation.Play("Out");
            // Started by name so that ShowMenu's StopCoroutine with the same name can cancel it.
            StartCoroutine("HideRoutine");
        }

        /// <summary>
        /// 表示状態か
        /// </summary>
        /// <returns></returns>
        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public bool IsAnimating()
        {
            // normalizedTime below 1 means the current state on layer 0 has not finished its first
            // pass.
            return Animation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
        }

        /// <summary>
        /// メニュー非表示コルーチン
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator HideRoutine()
        {
            // Waits one frame first so the state info read below belongs to the Out state
            // requested by Play, not the state that was playing before.
            yield return null;
            while (Animation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
