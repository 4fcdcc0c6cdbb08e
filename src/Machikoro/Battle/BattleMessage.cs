using System;
using Machikoro.Battle.Message;

namespace Machikoro.Battle {

    /// <summary>
    /// 프로토콜용 전달 메시지.
    /// </summary>
    public struct BattleMessage {
        public sbyte type;
        public sbyte playerIndex;
        public short battleCardId;

        public int player0Coin;
        public int player1Coin;
        public int player2Coin;
        public int player3Coin;

        /// <summary>
        /// 코인 이동 연출용. (수정하면 안되는 뷰용 값)
        /// Command에서 코인에 관련된 이벤트를 보낼 때, 연출용 데이터 단위 스냅샷 대신 이벤트 교환에 따른 코인 이동 정보를 보냅니다.
        /// </summary>
        public int moveCoin;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option0;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option1;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option2;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option3;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option4;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option5;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option6;

        /// <summary>
        /// 메시지별로 다르게 적용되는 옵션. 필요한 데이터는 전부 여기에 넣습니다.
        /// 추후 필드가 부족해지면 더 늘릴 수 있지만, 데이터가 많이 늘면 JSON으로 변환하는데 비용이 늘어나므로 필요한 만큼만 추가할 것.
        /// </summary>
        public int Option7;

        /// <summary>
        /// 명령 메시지 생성자.
        /// 명령 메시지는 각 클라이언트에서 다르지않은 결과가 나와야 합니다.
        /// 또한 Check로 서버로부터의 명령을 수신할 수도 있습니다.
        /// </summary>
        /// <param name="battle">전투 상태입니다.</param>
        /// <param name="type">메시지 종류입니다.</param>
        /// <param name="playerIndex">행동자의 플레이어 인덱스입니다.</param>
        /// <param name="battleCardId">현재 명령이 적용되는 카드의 ID입니다.</param>
        public BattleMessage(BattleContext battle, BattleMessageType type, int playerIndex, ulong battleCardId) {
            if (((int)type) > sbyte.MaxValue) {
#if UNITY_EDITOR
                UnityEngine.Debug.LogWarningFormat("{0} was bigger than player max({1}).", (int)type, sbyte.MaxValue);
#endif
            }
			this.type = (sbyte)type;
            this.playerIndex = (sbyte)playerIndex;
            this.battleCardId = (short)battleCardId;

            this.player0Coin = 0;
            this.player1Coin = 0;
            this.player2Coin = 0;
            this.player3Coin = 0;

            this.moveCoin = 0;

            this.Option0 = 0;
            this.Option1 = 0;
            this.Option2 = 0;
            this.Option3 = 0;
            this.Option4 = 0;
            this.Option5 = 0;
            this.Option6 = 0;
            this.Option7 = 0;

            // Init player coin.
			for (int i = 0; i < battle.PlayerCount; ++i) {
				int coin = battle.GetPlayerRawCoin(i);
				SetPlayerCoin(i, coin);
			}
        }

        /// <summary>
        /// 메시지 타입입니다.
        /// </summary>
        [LitJson.JsonIgnore]
        public BattleMessageType Type { get { return (BattleMessageType)type; } }

        /// <summary>
        /// 이 메시지는 이 플레이어 인덱스로부터 전송된 메시지 입니다.
        /// </summary>
        [LitJson.JsonIgnore]
        public int PlayerIndex { get { return (int)playerIndex; } }

        /// <summary>
        /// 현재 메시지에 관련된 배틀 카드의 Id입니다.
        /// </summary>
        [LitJson.JsonIgnore]
        public ulong BattleCardId { get { return (ulong)battleCardId; } }

        public override string ToString() {
            return Type.ToString() + "(" + (int)Type + "), " +
                playerIndex + ", " +
                battleCardId + ", " +
                "(" + player0Coin + ", " + player1Coin + ", " + player2Coin + ", " + player3Coin + "), " +
                moveCoin + ", " +
                Option0 + ", " + Option1 + ", " + Option2 + ", " + Option3 + ", " + Option4 + ", " +
				Option5 + ", " + Option6 + ", " + Option7;
        }

        #region player coin
        private void SetPlayerCoin(int playerIndex, int coin) {
            switch (playerIndex) {
            case 0:
                this.player0Coin = coin;
            break;

            case 1:
                this.player1Coin = coin;
            break;

            case 2:
                this.player2Coin = coin;
            break;

            case 3:
                this.player3Coin = coin;
            break;
            }
        }

        /// <summary>
        /// 특정 플레이어의 파산하기 전 코인량을 돌려줍니다.
        /// </summary>
        /// <param name="playerIndex">플레이어 index입니다.</param>
        /// <returns>해당 플레이어의 파산하기 전 코인량.</returns>
        public int GetPlayerCoin(int playerIndex) {
            // 최소는 0개 입니다.
			switch (playerIndex) {
			case 0:
				return Math.Max(this.player0Coin, 0);

			case 1:
				return Math.Max(this.player1Coin, 0);

			case 2:
				return Math.Max(this.player2Coin, 0);

			case 3:
				return Math.Max(this.player3Coin, 0);
			}

            return 0;
        }

		/// <summary>
		/// 해당 플레이어가 파산 상태인지 판단합니다.
		/// </summary>
		/// <param name="playerIndex">플레이어 인덱스.</param>
		/// <returns>파산 상태 여부.</returns>
        public bool IsPlayerBankrupt(int playerIndex) {
			switch (playerIndex) {
			case 0:
				return this.player0Coin < 0;

			case 1:
				return this.player1Coin < 0;

			case 2:
				return this.player2Coin < 0;

			case 3:
				return this.player3Coin < 0;
			}

			return false;
        }

		/// <summary>
		/// 해당 플레이어가 이번 메시지에서 파산 상태가 되었다면 true를 리턴합니다.
		/// </summary>
		/// <param name="playerIndex">플레이어 인덱스.</param>
		/// <param name="prev">이전 플레이어 상태.</param>
		/// <returns>이번 메시지 때 파산한 플레이어라면 true.</returns>
        public bool HasPlayerJustBankrupted(int playerIndex, ref BattleMessage prev) {
            return (IsPlayerBankrupt(playerIndex) && !prev.IsPlayerBankrupt(playerIndex));
        }

		/// <summary>
		/// prev의 코인과 현재 코인을 비교해서 변동된 코인 양을 돌려줍니다.
		/// 파산한 경우 코인량은 0으로 계산합니다.
		/// </summary>
		/// <param name="playerIndex">플레이어 인덱스.</param>
		/// <param name="prev">이전 정보 (이전에 받은 메시지 한건).</param>
		/// <returns>이전 정보 대비 화폐변동량.</returns>
        public int DiffPlayerCoin(int playerIndex, ref BattleMessage prev) {
            return GetPlayerCoin(playerIndex) - prev.GetPlayerCoin(playerIndex);
        }
        #endregion

        public static BattleMessage CheckedMessage(ref BattleMessage message, BattleMessageType expectedType) {
            if (message.Type == expectedType) {
                return message;
            }

            return new BattleMessage();
        }

        public static bool BitTest(ref int option, int bit) {
            return (option & (1 << bit)) != 0;
        }

        public static void BitSet(ref int option, int bit) {
            option = option | (1 << bit);
        }

        public static void BitClear(ref int option, int bit) {
            option = option & ~(1 << bit);
        }
    }
}

namespace Machikoro.Battle.Message {

    ///
    /// 묶음
    /// DecideStartPlayer, DecideStartPlayerEnd,
    /// PlaceInitialCard,
    /// StartGame,
    /// PlayerWin,
    /// PlayerBankrupt
    ///
    /// 게임 상태 변경
    /// StartTurn,
    /// StartPlayerTurn,
    /// RestPlayerTurn,
    ///
    /// 주사위
    /// RollDice,
    /// FixDiceValue,
    /// RolledDiceValue,
    /// DiceResultDone,
    ///
    /// 카드 획득
    /// DrawCard,
    /// DrawHelperCard,
    /// DrawAdditionalCard,
    ///
    /// 카드 발동
    /// TurnCard,
    /// TurnCardBlocked,
    /// TurnLandmarkBlocked,
    /// ActivateTurnCard,
    ///
    /// 후처리
    /// DiscardCard,
    /// DiscardedCard,
    ///
    /// 서스펜스 카드 처리
    /// StartPlayerResumeWaiting,
    /// EndPlayerResumeWaiting,
    ///
    /// 공용 카드효과 처리.
    /// CardEffectTarget,
    /// CardEffect,
    /// CardEffectCoin,
    /// CardEffectSuspendCard,
    /// CardEffectResumeCard,
    /// CardEffectDeactivateCard,
    ///

    // start -------------------------------------------------------
    /// <summary>
    /// 플레이어 선턴 정하기.
    /// 준비 완료 플래그 (RoomState.Starting)
    /// </summary>
    public struct DecideStartPlayer {
        public const BattleMessageType Type = BattleMessageType.DecideStartPlayer;
        public BattleMessage Message;

        public DecideStartPlayer(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DecideStartPlayer);
        }

        public static BattleMessage Create(BattleContext battle) {
            return new DecideStartPlayer(new BattleMessage(battle, BattleMessageType.DecideStartPlayer, -1, 0)).Message;
        }
    }

    /// <summary>
    /// 다이스 굴림 애니메이션까지 끝난 상태.
    /// 준비 완료 플래그 (RoomState.Starting)
    /// Notify.
    /// </summary>
    public struct DecideStartPlayerEnd {
        public const BattleMessageType Type = BattleMessageType.DecideStartPlayerEnd;
        public BattleMessage Message;

        public DecideStartPlayerEnd(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DecideStartPlayerEnd);
        }

        public static BattleMessage Create(BattleContext battle) {
            return new DecideStartPlayerEnd(new BattleMessage(battle, BattleMessageType.DecideStartPlayerEnd, -1, 0)).Message;
        }
    }

    /// <summary>
    /// 초기 카드를 보드에 배치합니다.
    /// 카드를 배치하면 배치결과 메시지가 Notify됩니다. (Event로 이벤트 처리)
    /// 배치결과 메시지를 통해 카드의 배치 (연출)을 진행합니다.
    /// CurrentBattleCard.LocationId가 저장됩니다.
    /// BoardData에서 결과 메시지를 통해 BoardData와 BattleLocationId를 채웁니다.
    /// </summary>
    public struct PlaceInitialCard {
        public const BattleMessageType Type = BattleMessageType.PlaceInitialCard;
        public BattleMessage Message;

        public PlaceInitialCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.PlaceInitialCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, Location cardLocation) {
            var create = new PlaceInitialCard(new BattleMessage(battle, BattleMessageType.PlaceInitialCard, playerIndex, battleCardId));
            create.Location = cardLocation;
            return create.Message;
        }

        public Location Location {
            get { return new Location(Message.Option0, Message.Option1); }
            private set {
                Message.Option0 = value.DiceValueIndex;
                Message.Option1 = value.RowIndex;
            }
        }
    }

    /// <summary>
    /// 게임의 시작을 이벤트합니다.
    /// 턴제 게임을 시작하기 전에 보내는 이벤트로 이 메시지를 보내지 않으면 턴제 시작 애니메이션이 재생되지 않습니다.
    /// </summary>
    public struct StartGame {
        public const BattleMessageType Type = BattleMessageType.StartGame;
        public BattleMessage Message;

        public StartGame(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.StartGame);
        }

        public static BattleMessage Create(BattleContext battle) {
            return new StartGame(new BattleMessage(battle, BattleMessageType.StartGame, -1, 0)).Message;
        }
    }

    /// <summary>
    /// 승자가 결정되었습니다.
    /// </summary>
    public struct PlayerWin {
        public const BattleMessageType Type = BattleMessageType.PlayerWin;
        public BattleMessage Message;

        public PlayerWin(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.PlayerWin);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex) {
            var create = new PlayerWin(new BattleMessage(battle, BattleMessageType.PlayerWin, playerIndex, 0));
            create.RandomState = battle.CurrentRandomState;
            return create.Message;
        }

        public int RandomState {
            get {
                uint low = (uint)Message.Option0;
                uint hi = (uint)Message.Option1;
                return (int)low | (int)(hi << 16);
            }
            private set {
                Message.Option0 = value & 0xffff;
                Message.Option1 = (int)((uint)value >> 16) & 0xffff;
            }
        }
    }

    /// <summary>
    /// 파산한 플레이어가 발생한 상황을 말합니다.
    /// </summary>
    public struct PlayerBankrupt {
        public const BattleMessageType Type = BattleMessageType.PlayerBankrupted;
        public BattleMessage Message;

        public PlayerBankrupt(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.PlayerBankrupted);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex) {
            return new PlayerBankrupt(new BattleMessage(battle, BattleMessageType.PlayerBankrupted, playerIndex, 0)).Message;
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 새로운 턴이 시작되었습니다.
    /// </summary>
    public struct StartTurn {
        public const BattleMessageType Type = BattleMessageType.StartTurn;
        public BattleMessage Message;

        public StartTurn(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.StartTurn);
        }

        public static BattleMessage Create(BattleContext battle, int turn, int remainingTurns) {
            var create = new StartTurn(new BattleMessage(battle, BattleMessageType.StartTurn, -1, 0));
            create.Turn = turn;
            create.RemainingTurns = remainingTurns;
            return create.Message;
        }

        public int Turn {
            get { return (int)Message.Option0; }
            private set { Message.Option0 = (int)value; }
        }

        public int RemainingTurns {
            get { return (int)Message.Option1; }
            private set { Message.Option1 = (int)value; }
        }
    }

    /// <summary>
    /// 차례가 된 플레이어가 턴을 시작합니다.
    /// 먼저 RestPlayer에게 턴을 쉬어줄 지 판단할 기회를 줍니다.
    /// 사용자에 의해 턴이 바뀌지 않으면 RollDice를 요청해서 주사위를 얻습니다.
    /// 주사위 2개 짜리 카드를 발동할 수 있으면 되돌려서 RollingAgain을 true로 재확인 합니다.
    /// 차례가 바뀌면 다음 플레이어가 StartPlayerTurn을 받습니다.
    /// 턴 교대가 모두 끝나면 보상 판정과 카드 발동을 기록합니다. 파산 상황이면 PlayerBankrupt 이벤트를 알립니다.
    /// NextStepAfterTurn을 호출하여 카드 발동을 시작합니다.
    /// 모든 카드의 발동이 끝나면 DiscardCard를 호출하여 추가 처리를 한 뒤 NextStepAfterTurn을 한번 더 호출합니다.
    /// </summary>
    public struct StartPlayerTurn {
        public const BattleMessageType Type = BattleMessageType.StartPlayerTurn;
        public BattleMessage Message;

        public StartPlayerTurn(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.StartPlayerTurn);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, bool isRollingAgain, ulong addionalTurnBattleCardId) {
            var create = new StartPlayerTurn(new BattleMessage(battle, BattleMessageType.StartPlayerTurn, playerIndex, 0));
            create.IsRollingAgain = isRollingAgain;
            create.AdditionalTurnBattleCardId = addionalTurnBattleCardId;
            return create.Message;
        }

        /// <summary>
        /// 주사위를 두개 굴릴 키드를 가지고 있습니다. 이 메시지 수신 이후 RollDice시에 또 올 수 있습니다.
        /// </summary>
        public bool IsRollingAgain {
            get { return Message.Option0 != 0; }
            set { Message.Option0 = value ? 1 : 0; }
        }

        /// <summary>
        /// 무인도의 경우 동물 카드 획득 시 턴을 하나 더 가져감.
        /// </summary>
        public ulong AdditionalTurnBattleCardId {
            get { return (ulong)Message.Option1; }
            private set { Message.Option1 = (int)value; }
        }
    }

    /// <summary>
    /// 특정 플레이어의 차례를 건너 뜁니다.
    /// 다음으로 차례를 갖긴 해야하기 때문에 StartPlayerTurn을 뒤에 또 보내서 차례 교체는 해야합니다.
    /// </summary>
    public struct RestPlayerTurn {
        public const BattleMessageType Type = BattleMessageType.RestPlayerTurn;
        public BattleMessage Message;

        public RestPlayerTurn(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.RestPlayerTurn);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, int restTurns) {
            var create = new RestPlayerTurn(new BattleMessage(battle, BattleMessageType.RestPlayerTurn, playerIndex, 0));
            create.RestTurns = restTurns;
            return create.Message;
        }

        /// <summary>
        /// 패스할 턴 수량입니다.
        /// </summary>
        public int RestTurns {
            get { return (int)Message.Option0; }
            set { Message.Option0 = (int)value; }
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 주사위를 굴리라는 요청입니다.
    /// </summary>
    public struct RollDice {
        public const BattleMessageType Type = BattleMessageType.RollDice;
        public BattleMessage Message;

        public RollDice(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.RollDice);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, bool canRollOneDice, bool canRollTwoDices, int diceValueOffset) {
            var create = new RollDice(new BattleMessage(battle, BattleMessageType.RollDice, playerIndex, 0));
            create.CanRollOneDice = canRollOneDice;
            create.CanRollTwoDices = canRollTwoDices;
            create.DiceValueOffset = diceValueOffset;
            return create.Message;
        }

        /// <summary>
        /// 시장 등과 같이 1개의 주사위만 굴려서 주사위 값을 확정해야 함.
        /// </summary>
        public bool CanRollOneDice {
            get { return Message.Option0 != 0; }
            set { Message.Option0 = value ? 1 : 0; }
        }

        /// <summary>
        /// 2개의 주사위를 굴려야 함.
        /// </summary>
        public bool CanRollTwoDices {
            get { return Message.Option1 != 0; }
            set { Message.Option1 = value ? 1 : 0; }
        }

        /// <summary>
        /// 굴려서 얻은 주사위 값에 이 오프셋이 더해집니다.
        /// </summary>
        public int DiceValueOffset {
            get { return Message.Option2; }
            set { Message.Option2 = value; }
        }

        public bool IsDiceNumFixed {
            get { return !(CanRollOneDice && CanRollTwoDices); }
        }
    }

    /// <summary>
    /// 주사위 굴림으로 얻은 결과 값입니다.
    /// </summary>
    public struct RolledDiceValue {
        public const BattleMessageType Type = BattleMessageType.RolledDiceValue; // DiceResultWaitingState, AnimationState

        /// <summary>
        /// 주사위가 외부 영향으로 조종되었음.
        /// </summary>
        public const int DiceControlledBit = 0;

        /// <summary>
        /// 조종 당했으나 뿌리치는데 성공.
        /// </summary>
        public const int DiceControllFailedBit = 1;

        public BattleMessage Message;

        public RolledDiceValue(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.RolledDiceValue);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, int diceValue0, int diceValue1, int diceValueOffset, bool canReroll,
            bool isDiceControlled, bool isDiceControlFailed) {

            var create = new RolledDiceValue(new BattleMessage(battle, BattleMessageType.RolledDiceValue, playerIndex, 0));
            create.DiceNum = diceValue1 != 0 ? 2 : 1;
            create.DiceValue0 = diceValue0;
            create.DiceValue1 = diceValue1;
            create.DiceValueOffset = diceValueOffset;
            create.TotalDiceValue = create.DiceValue0 + (create.DiceNum == 2 ? create.DiceValue1 : 0) + create.DiceValueOffset;
            create.CanReroll = canReroll;
            if (isDiceControlled) create.IsDiceControlled = true;
            if (isDiceControlFailed) create.IsDiceControlFailed = true;
            return create.Message;
        }

        public int DiceNum {
            get { return (int)Message.Option0; }
            set { Message.Option0 = value; }
        }

        public int DiceValue0 {
            get { return (int)Message.Option1; }
            set { Message.Option1 = value; }
        }

        public int DiceValue1 {
            get { return (int)Message.Option2; }
            set { Message.Option2 = value; }
        }

        public int DiceValueOffset {
            get { return Message.Option3; }
            set { Message.Option3 = value; }
        }

        public int TotalDiceValue {
            get { return (int)Message.Option4; }
            set { Message.Option4 = (int)value; }
        }

        public bool CanReroll {
            get { return Message.Option5 != 0; }
            set { Message.Option5 = value ? 1 : 0; }
        }

        public bool IsDiceControlled {
            get { return BattleMessage.BitTest(ref Message.Option6, DiceControlledBit); }
            set {
                if (value) BattleMessage.BitSet(ref Message.Option6, DiceControlledBit);
                else BattleMessage.BitClear(ref Message.Option6, DiceControlledBit);
            }
        }

        public bool IsDiceControlFailed {
            get { return BattleMessage.BitTest(ref Message.Option6, DiceControllFailedBit); }
            set {
                if (value) BattleMessage.BitSet(ref Message.Option6, DiceControllFailedBit);
                else BattleMessage.BitClear(ref Message.Option6, DiceControllFailedBit);
            }
        }
    }

    /// <summary>
    /// 주사위 값을 확정한 순간을 알림
    /// AutoFix 등은 주사위를 굴릴 필요가 없는 순간에 바로 이벤트 받음.
    /// </summary>
    public struct FixDiceValue {
        public const BattleMessageType Type = BattleMessageType.FixDiceValue;
        public BattleMessage Message;

        public FixDiceValue(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.FixDiceValue);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, int totalDiceValue) {
            var create = new FixDiceValue(new BattleMessage(battle, BattleMessageType.FixDiceValue, playerIndex, 0));
            create.FixedDiceValue = totalDiceValue;
            return create.Message;
        }

        public int FixedDiceValue {
            get { return (int)Message.Option0; }
            set { Message.Option0 = (int)value; }
        }
    }

    /// <summary>
    /// 주사위 결과창을 닫고 다음 과정으로 진입합니다.
    /// </summary>
    public struct DiceResultDone {
        public const BattleMessageType Type = BattleMessageType.DiceResultDone;
        public BattleMessage Message;

        public DiceResultDone(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DiceResultDone);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex) {
            return new DiceResultDone(new BattleMessage(battle, BattleMessageType.DiceResultDone, playerIndex, 0)).Message;
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 카드를 구매합니다.
    /// battleCardId는 획득된 카드 Id가 보내집니다.
    /// 카드를 획득하지 못했다면 battleCardId는 0인 상태로 보내집니다.
    /// </summary>
    public struct DrawCard {
        public const BattleMessageType Type = BattleMessageType.DrawCard;
        public BattleMessage Message;

        public DrawCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DrawCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battlecardId, bool drawSuccess) {
            var create = new DrawCard(new BattleMessage(battle, BattleMessageType.DrawCard, playerIndex, battlecardId));
            create.DrawSuccess = drawSuccess;
            return create.Message;
        }

        public bool DrawSuccess {
            get { return Message.Option0 != 0; }
            set { Message.Option0 = value ? 1 : 0; }
        }
    }

    /// <summary>
    /// 게임 진행 중 획득하여 임시 보관한 보조 카드를 사용합니다.
    /// 보조 카드는 결과적으로 버리므로 Discard 호출을 기다립니다. (TurnCard와 동일하게 처리됨.)
    /// </summary>
    public struct DrawHelperCard {
        public const BattleMessageType Type = BattleMessageType.DrawHelperCard;
        public BattleMessage Message;

        public DrawHelperCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DrawHelperCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battlecardId) {
            return new DrawHelperCard(new BattleMessage(battle, BattleMessageType.DrawHelperCard, playerIndex, battlecardId)).Message;
        }
    }

    /// <summary>
    /// 지원 카드를 사용합니다.
    /// 지원 카드의 경우 버리지 않고 보관하므로 추가 처리 없이 NextStepAfterTurn을 호출합니다.
    /// </summary>
    public struct DrawAdditionalCard {
        public const BattleMessageType Type = BattleMessageType.DrawAdditionalCard;
        public BattleMessage Message;

        public DrawAdditionalCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DrawAdditionalCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battlecardId) {
            return new DrawAdditionalCard(new BattleMessage(battle, BattleMessageType.DrawAdditionalCard, playerIndex, battlecardId)).Message;
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 카드 발동을 처리할 수 없는 상태임을 알림.
    /// </summary>
    public struct TurnCard {
        public const BattleMessageType Type = BattleMessageType.TurnCard;
        public BattleMessage Message;

        public TurnCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.TurnCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex) {
            return new TurnCard(new BattleMessage(battle, BattleMessageType.TurnCard, playerIndex, 0)).Message;
        }
    }

    /// <summary>
    /// 카드 발동을 랜드마크에 의해 차단됨을 알림.
    /// </summary>
    public struct TurnLandmarkBlocked {
        public const BattleMessageType Type = BattleMessageType.TurnLandmarkBlocked;
        public BattleMessage Message;

        public TurnLandmarkBlocked(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.TurnLandmarkBlocked);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId) {
            return new TurnLandmarkBlocked(new BattleMessage(battle, BattleMessageType.TurnLandmarkBlocked, playerIndex, battleCardId)).Message;
        }
    }

    /// <summary>
    /// 카드 발동을 다른 능력 카드에 의해 차단됨을 알림.
    /// </summary>
    public struct TurnCardBlocked {
        public const BattleMessageType Type = BattleMessageType.TurnCardBlocked;
        public BattleMessage Message;

        public TurnCardBlocked(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.TurnCardBlocked);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId) {
            return new TurnCardBlocked(new BattleMessage(battle, BattleMessageType.TurnCardBlocked, playerIndex, battleCardId)).Message;
        }
    }

    /// <summary>
    /// 턴 카드의 발동 알림.
    /// </summary>
    public struct ActivateTurnCard {
        public const BattleMessageType Type = BattleMessageType.ActivateTurnCard;
        public BattleMessage Message;

        public ActivateTurnCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.ActivateTurnCard);
        }

        /// <param name="notActivationBonus">발동에 의해 받을 수 없는 혜택 개수.</param>
        /// <param name="overwritePrice1">덮어씌워진 보상을 제거하고 다른 보상을 받는 경우의 차이. 덮어쓰기가 아닌경우 0</param>
        /// <param name="overwritePrice2">덮어씌워진 보상을 제거하고 다른 보상을 받는 경우의 차이. 덮어쓰기가 아닌경우 0</param>
        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int notActivationBonus, Location loc,
            int overwritedPlayerIndex1 = -1, int overwritePrice1 = 0, int overwritedPlayerIndex2 = -1, int overwritePrice2 = 0) {

            var create = new ActivateTurnCard(new BattleMessage(battle, BattleMessageType.ActivateTurnCard, playerIndex, 0));
            // 발동 카드 Id 복사.
            create.BattleCardId = battleCardId;
            // 받지 못하는 혜택 갯수.
            create.NotActivationBonus = notActivationBonus;
            // 발동 카드 위치.
            create.Location = loc;
            // 덮어씌여진 다른 보상이 덮어 씌는 플레이어 
            create.OverwritedPlayerIndex1 = overwritedPlayerIndex1;
            create.OverwritePrice1 = overwritePrice1;
            create.OverwritedPlayerIndex2 = overwritedPlayerIndex2;
            create.OverwritePrice2 = overwritePrice2;
            return create.Message;
        }

        /// <summary>
        /// 발동된 턴 카드 아이디.
        /// </summary>
        public ulong BattleCardId {
            get { return (ulong)Message.Option0; }
            set { Message.Option0 = (int)value; }
        }

        /// <summary>
        /// 받지 못하는 혜택 갯수.
        /// </summary>
        public int NotActivationBonus {
            get { return (int)Message.Option1; }
            set { Message.Option1 = (int)value; }
        }

        /// <summary>
        /// 발동된 카드 위치.
        /// </summary>
        public Location Location {
            get { return new Location(Message.Option2, Message.Option3); }
            set {
                Message.Option2 = value.DiceValueIndex;
                Message.Option3 = value.RowIndex;
            }
        }

        /// <summary>
        /// 시장의 덮어씌워진 보상 인덱스. 시장으로 덮어씌지 않은 경우 -1
        /// </summary>
        public int OverwritedPlayerIndex1 {
            get { return Message.Option4; }
            set { Message.Option4 = value; }
        }

        /// <summary>
        /// 시장에 의해 덮어씌워진 금액.
        /// </summary>
        public int OverwritePrice1 {
            get { return Message.Option5; }
            set { Message.Option5 = value; }
        }

        /// <summary>
        /// 시장의 덮어씌워진 보상 인덱스. 시장으로 덮어씌지 않은 경우 -1
        /// </summary>
        public int OverwritedPlayerIndex2 {
            get { return Message.Option6; }
            set { Message.Option6 = value; }
        }

        /// <summary>
        /// 시장에 의해 덮어씌워진 금액.
        /// </summary>
        public int OverwritePrice2 {
            get { return Message.Option7; }
            set { Message.Option7 = value; }
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 카드를 버려야 됨을 알림.
    /// </summary>
    public struct DiscardCard {
        public const BattleMessageType Type = BattleMessageType.DiscardCard;
        public BattleMessage Message;

        public DiscardCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DiscardCard);
        }

        /// <summary>
        /// Start to discard
        /// </summary>
        public static BattleMessage Create(BattleContext battle, int playerIndex, int discardCount) {
            var create = new DiscardCard(new BattleMessage(battle, BattleMessageType.DiscardCard, playerIndex, 0));

            create.DiscardCount = discardCount;
            return create.Message;
        }

        /// <summary>
        /// 버려야 되는 카드 수량
        /// </summary>
        public int DiscardCount {
            get { return (int)Message.Option0; }
            set { Message.Option0 = (int)value; }
        }
    }

    /// <summary>
    /// 카드를 선택해서 버렸음을 알림.
    /// </summary>
    public struct DiscardedCard {
        public const BattleMessageType Type = BattleMessageType.DiscardedCard;
        public BattleMessage Message;

        public DiscardedCard(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.DiscardedCard);
        }

        /// <summary>
        /// 버린 카드 목록을 알림.
        /// </summary>
        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong card1, ulong card2 = 0, ulong card3 = 0,
            ulong card4 = 0, ulong card5 = 0, ulong card6 = 0, ulong card7 = 0) {
            var create = new DiscardedCard(new BattleMessage(battle, BattleMessageType.DiscardedCard, playerIndex, 0));

            create.Card1 = card1;
            create.Card2 = card2;
            create.Card3 = card3;
            create.Card4 = card4;
            create.Card5 = card5;
            create.Card6 = card6;
            create.Card7 = card7;
            return create.Message;
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card1 {
            get { return (uint)Message.Option0; }
            private set { Message.Option0 = (int)value; }
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card2 {
            get { return (uint)Message.Option1; }
            private set { Message.Option1 = (int)value; }
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card3 {
            get { return (uint)Message.Option2; }
            private set { Message.Option2 = (int)value; }
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card4 {
            get { return (uint)Message.Option3; }
            private set { Message.Option3 = (int)value; }
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card5 {
            get { return (uint)Message.Option4; }
            private set { Message.Option4 = (int)value; }
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card6 {
            get { return (uint)Message.Option5; }
            private set { Message.Option5 = (int)value; }
        }

        /// <summary>
        /// 버린 카드 Id.
        /// </summary>
        public ulong Card7 {
            get { return (uint)Message.Option6; }
            private set { Message.Option6 = (int)value; }
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 이전 턴에서 대기중인 서스펜스 (발동되지 않은 상태로 대기중인 카드)를 실행시키기 직전
    /// </summary>
    public struct StartPlayerResumeWaiting {
        public const BattleMessageType Type = BattleMessageType.StartPlayerResumeWaiting;
        public BattleMessage Message;

        public StartPlayerResumeWaiting(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.StartPlayerResumeWaiting);
        }

        public static BattleMessage Create(BattleContext battle) {
            return new StartPlayerResumeWaiting(new BattleMessage(battle, BattleMessageType.StartPlayerResumeWaiting, -1, 0)).Message;
        }
    }

    /// <summary>
    /// 이전 턴에서 대기중인 서스펜스 (발동되지 않은 상태로 대기중인 카드)를 실행시킨 직후
    /// 이 카드에 의해 발동된 카드는 이터레이팅이 완전히 종료된 시점에 발동합니다. (사이에 발동을 끼워넣지 않음.)
    /// </summary>
    public struct EndPlayerResumeWaiting {
        public const BattleMessageType Type = BattleMessageType.EndPlayerResumeWaiting;
        public BattleMessage Message;

        public EndPlayerResumeWaiting(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.EndPlayerResumeWaiting);
        }

        public static BattleMessage Create(BattleContext battle) {
            return new EndPlayerResumeWaiting(new BattleMessage(battle, BattleMessageType.EndPlayerResumeWaiting, -1, 0)).Message;
        }
    }
    // end -------------------------------------------------------



    // start -------------------------------------------------------
    /// <summary>
    /// 타겟팅 설정
    /// PlayerIndex는 타겟팅 할 수 있는 플레이어 조건. BattleCardId는 타겟팅을 실행하는 카드.
    /// </summary>
    public struct CardEffectTarget {
        public const BattleMessageType Type = BattleMessageType.CardEffectTarget;
        public BattleMessage Message;

        public CardEffectTarget(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectTarget);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, CardEffectSelectingTarget targetType,
            int diceValueMin = 0, int diceValueMax = 0) {

            var create = new CardEffectTarget(new BattleMessage(battle, BattleMessageType.CardEffectTarget, playerIndex, battleCardId));
            create.CardEffectSelectTargetType = targetType;
            create.SelectTargetDiceValueMin = diceValueMin;
            create.SelectTargetDiceValueMax = diceValueMax;

            return create.Message;
        }

        public CardEffectSelectingTarget CardEffectSelectTargetType {
            get { return (CardEffectSelectingTarget)Message.Option0; }
            set { Message.Option0 = (int)value; }
        }

        /// <summary>
        /// 주사위 판정. (숫자판정 카드 효과.)
        /// </summary>
        public int SelectTargetDiceValueMin {
            get { return Message.Option1; }
            set { Message.Option1 = value; }
        }

        /// <summary>
        /// 주사위 판정. (숫자판정 카드 효과.)
        /// </summary>
        public int SelectTargetDiceValueMax {
            get { return Message.Option2; }
            set { Message.Option2 = value; }
        }
    }

    /// <summary>
    /// 발동 시작
    /// 이걸 처음 보낸 이후로 발동이 종료될 때까지는 다른 이벤트인 카드의 영향을 받지 않습니다.
    /// </summary>
    public struct CardEffect {
        public const BattleMessageType Type = BattleMessageType.CardEffect;
        public BattleMessage Message;

        public CardEffect(BattleMessage message) {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffect);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId) {
            return new CardEffect(new BattleMessage(battle, BattleMessageType.CardEffect, playerIndex, battleCardId)).Message;
        }
    }

    /// <summary>
    /// 코인 획득/강탈.
    /// playerBits
    /// 코인 강탈인 경우 코인을 내는 플레이어의 플레이어 인덱스.
    /// 코인 획득인 경우 코인을 획득하는 플레이어 인덱스.
    /// 값이 -1인 경우 획득은 카드를 발동한 플레이어 전체 (last dice-using player의 카드라도 상태가 좋지 않으면 후발동 취소됨.) , 강탈은 1명.
    /// 값이 -2인 경우 컵스 같은 판정 카드의 판정을 통과한 플레이어 전체.
    ///
    /// Option1 : 0이면 낼 돈이 없으면 유예없이 파산 처리. (컵스)
    /// 1이면 0보다 적게 코인을 받지 못함.
    /// -1이면 유예 준 뒤 파산 처리. (목장)
    /// </summary>
    public struct CardEffectCoin {
        public const BattleMessageType Type0 = BattleMessageType.CardEffectGetCoin;
        public const BattleMessageType Type1 = BattleMessageType.CardEffectTakeCoin;
        public BattleMessage Message;

        public CardEffectCoin(BattleMessage message) {
            switch (message.Type) {
            case BattleMessageType.CardEffectGetCoin:
                Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectGetCoin);
            break;

            case BattleMessageType.CardEffectTakeCoin:
                Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectTakeCoin);
            break;

            default:
                Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.None);
            break;
            }
        }

        public int Coin {
            get { return Message.moveCoin; }
            set { Message.moveCoin = value; }
        }

        public int PlayerBits {
            get { return Message.Option0; }
            set { Message.Option0 = value; }
        }

        public int LimitedPlayerBits {
            get { return Message.Option1; }
            set { Message.Option1 = value; }
        }
    }

    /// <summary>
    /// 강탈: PlayerBits로 지정된 플레이어가 목표(playerIndex)에게 coinAmount 만큼의 코인을 바칩니다.
    /// </summary>
    public struct CardEffectTakeCoin {
        public const BattleMessageType Type = BattleMessageType.CardEffectTakeCoin;
        public BattleMessage Message;

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int coinAmount, int playerBits) {
            var create = new CardEffectCoin(new BattleMessage(battle, BattleMessageType.CardEffectTakeCoin, playerIndex, battleCardId));
            create.Coin = coinAmount;
            create.PlayerBits = playerBits;

            return create.Message;
        }
    }

    /// <summary>
    /// 보상: PlayerBits로 지정된 플레이어가 목표(playerIndex)로부터 coinAmount 만큼의 코인을 얻습니다.
    /// </summary>
    public struct CardEffectGetCoin {
        public const BattleMessageType Type = BattleMessageType.CardEffectGetCoin;
        public BattleMessage Message;

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int coinAmount, int playerBits, int limitedPlayerBits) { 
			var create = new CardEffectCoin(new BattleMessage(battle, BattleMessageType.CardEffectGetCoin, playerIndex, battleCardId));
            create.Coin = coinAmount;
            create.PlayerBits = playerBits;
            create.LimitedPlayerBits = limitedPlayerBits;

            return create.Message;
        }
    }

    /// <summary>
    /// 능력 카드를 잠재우기.
    /// </summary>
	public struct CardEffectSuspendCard {
		public const BattleMessageType Type = BattleMessageType.CardEffectSuspendCard;
		public BattleMessage Message;

		public CardEffectSuspendCard(BattleMessage message) {
			Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectSuspendCard);
		}

		public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId) {
			return new CardEffectSuspendCard(new BattleMessage(battle, BattleMessageType.CardEffectSuspendCard, playerIndex, battleCardId)).Message;
		}
	}

    /// <summary>
    /// 잠자고 있는 카드를 깨우기.
    /// </summary>
	public struct CardEffectResumeCard {
		public const BattleMessageType Type = BattleMessageType.CardEffectResumeCard;
		public BattleMessage Message;

		public CardEffectResumeCard(BattleMessage message) {
			Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectResumeCard);
		}

		public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId) {
			return new CardEffectResumeCard(new BattleMessage(battle, BattleMessageType.CardEffectResumeCard, playerIndex, battleCardId)).Message;
		}
	}

    /// <summary>
    /// 능력 카드 비활성화.
    /// </summary>
    public struct CardEffectDeactivateCard {
        public const BattleMessageType Type = BattleMessageType.CardEffectDeactivateCard;
        public BattleMessage Message;

        public CardEffectDeactivateCard(BattleMessage message) {
            this.Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectDeactivateCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int targetPlayerIndex, ulong targetBattleCardId) {
            var create = new CardEffectDeactivateCard(new BattleMessage(battle, BattleMessageType.CardEffectDeactivateCard, playerIndex, battleCardId));
            create.TargetPlayerIndex = targetPlayerIndex;
            create.TargetBattleCardId = targetBattleCardId;

            return create.Message;
        }

        /// <summary>
        /// 비활성화할 대상
        /// </summary>
        public int TargetPlayerIndex {
            get { return Message.Option0; }
            set { Message.Option0 = value; }
        }

        /// <summary>
        /// 비활성화할 대상의 카드 Id
        /// </summary>
        public ulong TargetBattleCardId {
            get { return (ulong)Message.Option1; }
            set { Message.Option1 = (int)value; }
        }
    }
    // end -------------------------------------------------------

}
