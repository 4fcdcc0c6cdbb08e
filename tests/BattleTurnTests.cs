using System.Collections.Generic;
using System.Linq;
using Machikoro;
using Machikoro.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebApi;
using Xunit;

// The player's own turns in a solo quest battle, as a finger plays them: the dice gauge's button rolls, a drawn card
// of the hand is picked, a place of the board tapped and the build confirmed.
public class BattleTurnTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>Logs in and starts the first quest's battle against the computer on the server, in the Battle scene.</summary>
    internal static BattleScene StartQuestBattle(int moreCards)
    {
        TestData.StartProgram();
        Assert.True(TestData.Frames(() => UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneId == (int)UiSceneId.TitleMenuMain));
        var login = ChatTests.RunTask(new LoginApiTask(false));
        if (login.Error != WebApiErrorCode.OK) {
            ChatTests.RunTask(new AssetBundleDownloadManifestTask());
            ChatTests.RunTask(new AssetBundleDownloadAllTask());
            ChatTests.RunTask(new LoginApiTask(false));
        }
        ChatTests.RunTask(new VariousInfoUpdateApiTask(true));
        MachikoroViewModel vm = MachikoroClient.ViewModel;
        vm.SetNextQuestId(1001001);
        vm.UpdateBattlePlayerSettings(0, 0, new List<int>(), null);
        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new BattleComStartTask(vm.NextQuestId, 1, 0, null)).Error);
        // More cards in the deck than the two a new player has, so that the hand draws a few.
        for (int i = 0; i < moreCards; i++) MachikoroClient.BattleParams.BattleSettings.PlayerSettings[0].Cards.Add(new BattleCardInfo { Id = 101, Lv = 1 });
        SceneManager.LoadScene(AppScene.Battle);
        BattleScene scene = null;
        Assert.True(TestData.Frames(() => (scene = Object.FindObjectOfType<BattleScene>()) != null && scene.Battle != null));
        return scene;
    }

    /// <summary>A finger's down and up on the active button, as the Player's --press.</summary>
    internal static bool Tap(UI.ButtonBase button)
    {
        if (button == null || !button.isActiveAndEnabled) return false;
        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        button.OnPointerDown(pointer);
        button.OnPointerUp(pointer);
        return true;
    }

    [Fact]
    public void ThePlayerRollsByTheGaugeAndBuildsTwoCardsOfItsHand()
    {
        BattleScene scene = StartQuestBattle(6);
        // At the game's own pace (a battle played fast before may have left its speed up).
        Time.timeScale = 1f;
        BattleContext battle = scene.Battle;
        int me = battle.LocalPlayerIndex;
        int rolls = 0, built = 0, placed = -1, rolling = -1;
        for (int frame = 0; frame < 30000 && built < 2; frame++) {
            PlayerLoop.Frame();
            // The gauge's tap rolls long before the roll's time runs out (20 s).
            bool roll = battle.CurrentPlayerIndex == me && scene.GetCurrentState() == BattleScene.State.OnRollDice;
            if (roll && rolling < 0) rolling = frame;
            if (!roll && rolling >= 0) { Assert.InRange(frame - rolling, 1, 400); rolls++; rolling = -1; }
            if (frame % 10 != 0 || battle.CurrentPlayerIndex != me) continue;
            if (placed < 0 && roll) placed = battle.Stage.GetPlayerCardCount(me);
            if (roll) Tap(TestData.Button(UI.EButtonID.Battle_Dice_Gauge));
            if (scene.GetCurrentState() != BattleScene.State.OnTurnCard) continue;
            // A drawn card it can pay for is picked from the hand, a place lit for it tapped on the board, the build confirmed.
            PlayerViewModel player = battle.Players[me];
            UI.BattleCard pick = Object.FindObjectsOfType<UI.BattleCard>().FirstOrDefault(c => c.GetComponentInParent<UI.CardHandManager>() != null && c.GetComponentInParent<UI.CardDrawManager>() == null
                && c.Card != null && player.DrawnCards.Contains(c.Card.Card.UniqueId) && c.Card.Card.BattlePrice <= player.Coin);
            if (pick == null) continue;
            BattleStageCard place = Object.FindObjectsOfType<BattleStageCard>().FirstOrDefault(c => c.TouchEffectActive);
            // The landmark row is shown when a landmark can be built: the switch button shows the hand.
            if (scene.enemyInfo.ShowingLandmarks) Tap(TestData.Button(UI.EButtonID.Battle_SwitchCards));
            else if (scene.enemyInfo.GetConfirmedCard() == null) Tap(pick.CardButton);
            else if (Tap(TestData.Button(UI.EButtonID.Battle_Confirm))) {
                int coin = player.Coin, price = scene.enemyInfo.GetConfirmedCard().BattlePrice;
                ulong id = scene.enemyInfo.GetConfirmedCard().UniqueId;
                Assert.True(TestData.Frames(() => battle.Stage.GetPlacementInfo(id) != null));
                Assert.Equal(me, battle.Stage.GetPlacementInfo(id).PlayerIndex);
                Assert.Equal(coin - price, player.Coin);
                Assert.DoesNotContain(id, player.DrawnCards);
                // The board shows the card at its place, the player's panel its coins.
                Assert.True(TestData.Frames(() => scene.battleStage.GetBattleStageCard(battle.Stage.GetLocation(id)).BattleCardId == id));
                UI.BattleEnemyInfo panel = scene.enemyInfo.EnemyList.Single(e => e.PlayerData == player);
                Assert.True(TestData.Frames(() => panel.MoneyLabel.GetValue() == player.Coin));
                built++;
            }
            else if (place != null) Input.Tap(Camera.main.WorldToScreenPoint(place.transform.position));
        }
        Assert.Equal(2, built);
        Assert.Equal(placed + 2, battle.Stage.GetPlayerCardCount(me));
        Assert.True(rolls >= 2);
        MenuTests.Call(new BattleComFailResult(MachikoroClient.BattleParams.BattleId)); // given up: the next login finds none to resume
    }

    [Fact]
    public void AHandCardPickedWhileTheLandmarkRowIsInViewAndALandmarkPickedAreTheConfirmedCard()
    {
        BattleScene scene = StartQuestBattle(6);
        BattleContext battle = scene.Battle;
        int me = battle.LocalPlayerIndex;
        UI.BattleCard pick = null;
        // On its turn's build, with a drawn card in the hand, the hand is put to rest and the landmark row in view, as the
        // board's map view and the roll's wait do.
        for (int frame = 0; frame < 30000 && pick == null; frame++) {
            PlayerLoop.Frame();
            if (frame % 10 != 0 || battle.CurrentPlayerIndex != me) continue;
            if (scene.GetCurrentState() == BattleScene.State.OnRollDice) Tap(TestData.Button(UI.EButtonID.Battle_Dice_Gauge));
            if (scene.GetCurrentState() != BattleScene.State.OnTurnCard) continue;
            if (scene.enemyInfo.ShowingLandmarks) { Tap(TestData.Button(UI.EButtonID.Battle_SwitchCards)); continue; }
            UI.BattleCard card = Object.FindObjectsOfType<UI.BattleCard>().FirstOrDefault(c => c.GetComponentInParent<UI.CardHandManager>() != null && c.GetComponentInParent<UI.CardDrawManager>() == null
                && c.Card != null && battle.Players[me].DrawnCards.Contains(c.Card.Card.UniqueId));
            if (card == null) continue;
            scene.enemyInfo.NormalHandCardView(me);
            pick = card;
        }
        Assert.NotNull(pick);
        // The first tap opens the hand, the second picks the card.
        for (int i = 0; i < 20; i++) PlayerLoop.Frame();
        Tap(pick.CardButton);
        for (int i = 0; i < 20; i++) PlayerLoop.Frame();
        Tap(pick.CardButton);
        Assert.Equal(UI.CardHandManager.EHandState.View, scene.enemyInfo.LandMarkCards.CurrentState);
        Assert.Equal(pick.Card.Card.UniqueId, scene.enemyInfo.GetConfirmedCard()?.UniqueId);
        // A landmark picked from its row (the switch button shows the hand, then the row), which the row then shows in view, is
        // the confirmed card too.
        Assert.True(Tap(TestData.Button(UI.EButtonID.Battle_SwitchCards)) && Tap(TestData.Button(UI.EButtonID.Battle_SwitchCards)));
        UI.BattleCard landmark = scene.enemyInfo.LandMarkCards.GetBattleCard(0);
        Assert.True(Tap(landmark.CardButton));
        Assert.Equal(landmark.Card.Card.UniqueId, scene.enemyInfo.GetConfirmedCard()?.UniqueId);
        MenuTests.Call(new BattleComFailResult(MachikoroClient.BattleParams.BattleId));
    }
}
