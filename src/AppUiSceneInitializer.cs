/*
 * Builds the table of UI screens the app can show. It takes the shared UiSceneManager singleton,
 * calls Setup on it once, and then registers a long list of UiSceneViewID values. Each id is
 * paired with a newly constructed view object and a newly constructed view model object. Views
 * later fetch their model through GetViewModel, so the pairing made here decides which model type
 * each view gets. Setup comes before every Register call, and the method ends by returning true
 * with no other result.
 */
using Machikoro;
using Machikoro.Net;
using UI;
using UnityEngine;

public static class AppUiSceneInitializer
{
    /// <summary>
    /// Nothing here catches exceptions. If any Register call throws, every id listed after it stays
    /// unregistered and true is never returned.
    /// </summary>
    public static bool Initialize()
    {
        // The manager is reached through EngineSingleton, so these entries go into the same
        // instance that other views use. For example, InOtherTownMenuView later calls Clear and
        // CreateScene on this instance.
        UiSceneManager uiSceneManager = EngineSingleton<UiSceneManager>.Instance;
        // Setup runs ahead of every Register call below, so any new registration belongs after
        // this line. The two arguments are passed as given.
        uiSceneManager.Setup(256, 256);
        // System screens come first: connecting, web API error and local error. Every Register
        // call in this method builds its own view and view model with new, so no two ids share an
        // object, even where their types are the same.
        uiSceneManager.Register(UiSceneViewID.System_Connecting, new UiScene.SystemConnectingView(), new UiScene.SystemConnectingViewModel());
        uiSceneManager.Register(UiSceneViewID.System_WebApiError, new UiScene.SystemWebApiErrorView(), new UiScene.SystemWebApiErrorViewModel());
        uiSceneManager.Register(UiSceneViewID.System_LocalError, new UiScene.SystemLocalErrorView(), new UiScene.SystemLocalErrorViewModel());

        // The download screen is registered on its own, with its matching view and view model
        // types.
        uiSceneManager.Register(UiSceneViewID.Download, new UiScene.DownloadView(), new UiScene.DownloadViewModel());

        uiSceneManager.Register(UiSceneViewID.Tips_Menu, new UiScene.TipsMenuView(), new UiScene.TipsMenuViewModel());
        // Tips_Battle_Lose has its own view type, TipsBattleLoseMenuView, but the same view model
        // type as Tips_Menu. It still gets a separate TipsMenuViewModel object. Code that fetches
        // this screen's model by type must ask for TipsMenuViewModel, not a battle-lose model
        // type.
        uiSceneManager.Register(UiSceneViewID.Tips_Battle_Lose, new UiScene.TipsBattleLoseMenuView(), new UiScene.TipsMenuViewModel());

        // The title screen has a single entry.
        uiSceneManager.Register(UiSceneViewID.Title_Main, new UiScene.TitleMenuMainView(), new UiScene.TitleMenuMainViewModel());

        // The three prologue screens are registered together: main, name input and opening.
        uiSceneManager.Register(UiSceneViewID.Prologue_Main, new UiScene.PrologueMenuMainView(), new UiScene.PrologueMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.Prologue_InputName, new UiScene.PrologueMenuInputNameView(), new UiScene.PrologueMenuInputNameViewModel());
        uiSceneManager.Register(UiSceneViewID.Prologue_Opening, new UiScene.PrologueMenuOpeningView(), new UiScene.PrologueMenuOpeningViewModel());

        // Home_Main is keyed here by UiSceneViewID. InOtherTownMenuView reaches the home screen's
        // model and creates it through UiSceneId.HomeMenuMain cast to int instead.
        uiSceneManager.Register(UiSceneViewID.Home_Main, new UiScene.HomeMenuMainView(), new UiScene.HomeMenuMainViewModel());
        // In the Machi_ group, most view and model types carry a UiScene prefix. Machi_DeckEdit
        // and Machi_HomeEdit use UiSceneDeckEdit and UiSceneHomeEdit as views, with no View
        // suffix. A type's name does not always follow one pattern, so the pairing listed here is
        // the reference for which model a view receives.
        uiSceneManager.Register(UiSceneViewID.Machi_Combiner, new UiScene.UiSceneCombinerMenuView(), new UiScene.UiSceneCombinerMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Machi_CombinerList, new UiScene.UiSceneCombinerListView(), new UiScene.UiSceneCombinerListViewModel());
        uiSceneManager.Register(UiSceneViewID.Machi_RankingReward, new UiScene.UiSceneRankingRewardView(), new UiScene.UiSceneRankingRewardViewModel());
        uiSceneManager.Register(UiSceneViewID.Machi_DeckEdit, new UiScene.UiSceneDeckEdit(), new UiScene.UiSceneDeckEditViewModel());
        uiSceneManager.Register(UiSceneViewID.Machi_HomeEdit,  new UiScene.UiSceneHomeEdit(),  new UiScene.UiSceneHomeEditViewModel());
        uiSceneManager.Register(UiSceneViewID.Machi_HelpCardSelect, new UiScene.UiSceneHelpCardSelectView(), new UiScene.UiSceneHelpCardSelectViewModel());
        uiSceneManager.Register(UiSceneViewID.Machi_PlayerAvatarSelect, new UiScene.UiScenePlayerAvatarSelectView(), new UiScene.UiScenePlayerAvatarSelectViewModel());

        // These two windows are registered outside any menu group: one for going over the maximum
        // card count and one for a card box level-up.
        uiSceneManager.Register(UiSceneViewID.OverMaxCardNumWindow, new UiScene.OverMaxCardNumMenuView(), new UiScene.OverMaxCardNumMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.CardBoxLevelUpWindow, new UiScene.CardBoxLevelUpMenuView(), new UiScene.CardBoxLevelUpMenuViewModel());

        // Avatar_Window pairs AvatarWindowView with UiSceneAvatarWindowViewModel, and Dice_Window
        // below pairs DiceWindowView with UiSceneDiceWindowViewModel. In both cases the model's
        // type name differs in prefix from its view's.
        uiSceneManager.Register(UiSceneViewID.AvatarSelect_Main, new UiScene.AvatarSelectMenuMainView(), new UiScene.AvatarSelectMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.AvatarSelect_GetInfo, new UiScene.AvatarGetInfoView(), new UiScene.AvatarGetInfoViewModel());
        uiSceneManager.Register(UiSceneViewID.Avatar_Window, new UiScene.AvatarWindowView(), new UiScene.UiSceneAvatarWindowViewModel());

        uiSceneManager.Register(UiSceneViewID.DiceSelect_Main, new UiScene.DiceSelectMenuMainView(), new UiScene.DiceSelectMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.Dice_Window, new UiScene.DiceWindowView(), new UiScene.UiSceneDiceWindowViewModel());

        // Profile screens: the main profile, comment editing and the violation report window.
        // Profile_TitleSelect is registered further down among the item windows.
        uiSceneManager.Register(UiSceneViewID.Profile_Main, new UiScene.PlayerProfileView(), new UiScene.PlayerProfileViewModel());
        uiSceneManager.Register(UiSceneViewID.Profile_EditComment, new UiScene.EditCommentMenuView(), new UiScene.EditCommentMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Profile_ViolationReportWindow, new UiScene.ViolationReportWindowView(), new UiScene.ViolationReportWindowViewModel());

        // The shop block runs from Shop_Main to Shop_ItemBox. Passport_Detail, Item_DetailWindow,
        // Item_TitleDetailWindow and Profile_TitleSelect sit inside it even though their ids carry
        // other prefixes. Shop_Gacha's model type is ShopMenuGahcaViewModel.
        uiSceneManager.Register(UiSceneViewID.Shop_Main, new UiScene.ShopMenuMainView(), new UiScene.ShopMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Gacha, new UiScene.ShopMenuGachaView(), new UiScene.ShopMenuGahcaViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Diamond, new UiScene.ShopMenuDiamondView(), new UiScene.ShopMenuDiamondViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Gold, new UiScene.ShopMenuGoldView(), new UiScene.ShopMenuGoldViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Heart, new UiScene.ShopMenuHeartView(), new UiScene.ShopMenuHeartViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Stamina, new UiScene.ShopMenuStaminaView(), new UiScene.ShopMenuStaminaViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Passport, new UiScene.ShopMenuPassportView(), new UiScene.ShopMenuPassportViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_PassportStatus, new UiScene.ShopMenuPassportStatusView(), new UiScene.ShopMenuPassportStatusViewModel());
        uiSceneManager.Register(UiSceneViewID.Passport_Detail, new UiScene.PassportDetailView(), new UiScene.PassportDetailViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Town, new UiScene.ShopMenuTownView(), new UiScene.ShopMenuTownViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Ticket, new UiScene.ShopMenuTicketView(), new UiScene.ShopMenuTicketViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_Agreement, new UiScene.AgreementMenuView(), new UiScene.AgreementMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_EventContent, new UiScene.ShopMenuEventContentView(), new UiScene.ShopMenuEventContentViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_EventContentDetail, new UiScene.ShopMenuEventContentDetailView(), new UiScene.ShopMenuEventContentDetailViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_ItemBox, new UiScene.ItemBoxView(), new UiScene.ItemBoxViewModel());
        uiSceneManager.Register(UiSceneViewID.Item_DetailWindow, new UiScene.UiSceneItemDetaileWindowView(), new UiScene.UiSceneItemDetaileWindowViewModel());
        uiSceneManager.Register(UiSceneViewID.Item_TitleDetailWindow, new UiScene.PlayerTitleDetailWindowView(), new UiScene.PlayerTitleDetailWindowViewModel());
        uiSceneManager.Register(UiSceneViewID.Profile_TitleSelect, new UiScene.PlayerTitleSelectMenuView(), new UiScene.PlayerTitleSelectMenuViewModel());

        // The gacha list screens are registered apart from Shop_Gacha, each with its own view and
        // model.
        uiSceneManager.Register(UiSceneViewID.Shop_GachaList, new UiScene.ShopMenuGachaListView(), new UiScene.ShopMenuGachaListViewModel());
        uiSceneManager.Register(UiSceneViewID.Shop_BoxGachaList, new UiScene.ShopMenuBoxGachaListView(), new UiScene.ShopMenuBoxGachaListViewModel());

        // Four mail screens: the main menu, content, present and present list. Mail_Presentlist
        // uses the UiScenePresentList types.
        uiSceneManager.Register(UiSceneViewID.Mail_MainMenu, new UiScene.MailMenuMainView(), new UiScene.MailMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.Mail_Content, new UiScene.MailMenuContentView(), new UiScene.MailMenuContentViewModel());
        uiSceneManager.Register(UiSceneViewID.Mail_Present, new UiScene.MailMenuPresentView(), new UiScene.MailMenuPresentViewModel());
        uiSceneManager.Register(UiSceneViewID.Mail_Presentlist, new UiScene.UiScenePresentListView(), new UiScene.UiScenePresentListViewModel());

        uiSceneManager.Register(UiSceneViewID.Reward_Main, new UiScene.RewardMenuMainView(), new UiScene.RewardMenuMainViewModel());

        // Mission screens. MisaionMenu_Info is paired with MissinMenuInfoView and
        // MissinMenuInfoViewModel, named as they stand.
        uiSceneManager.Register(UiSceneViewID.MissionMenu_List, new UiScene.MissionListView(), new UiScene.MissionListViewModel());
        uiSceneManager.Register(UiSceneViewID.MisaionMenu_Info, new UiScene.MissinMenuInfoView(), new UiScene.MissinMenuInfoViewModel());
        
        uiSceneManager.Register(UiSceneViewID.Friend_Main, new UiScene.FriendMenuView(), new UiScene.FriendMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Friend_Search, new UiScene.FriendSearchView(), new UiScene.FriendSearchViewModel());

        // InputCode is paired with InputCodeViewModel. That model's constructor and Setup are both
        // empty, so this screen's model carries no data of its own.
        uiSceneManager.Register(UiSceneViewID.InputCode, new UiScene.InputCodeView(), new UiScene.InputCodeViewModel());

        uiSceneManager.Register(UiSceneViewID.EtcMenu_Another, new UiScene.EtcMenuAnotherView(), new UiScene.EtcMenuAnotherViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_Option, new UiScene.EtcMenuOptionView(), new UiScene.EtcMenuOptionViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_Credit, new UiScene.EtcMenuCreditView(), new UiScene.EtcMenuCreditViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_Copyright, new UiScene.EtcMenuCopyrightView(), new UiScene.EtcMenuCopyrightViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_Inquiry, new UiScene.EtcMenuInquiryView(), new UiScene.EtcMenuInquiryViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_Policy, new UiScene.EtcMenuPolicyView(), new UiScene.EtcMenuPolicyViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_DataTakeOver, new UiScene.DataTakeOverView(), new UiScene.DataTakeOverViewModel()); 
        uiSceneManager.Register(UiSceneViewID.EtcMenu_ChangeName, new UiScene.EtcMenuChangeNameView(), new UiScene.EtcMenuChangeNameViewModel());
        uiSceneManager.Register(UiSceneViewID.EtcMenu_PictureBookSelect, new UiScene.EtcMenuPictureBookSelectView(), new UiScene.EtcMenuPictureBookSelectViewModel());
        // The picture book main screen and its detail window follow the picture book selection
        // entry they belong with.
        uiSceneManager.Register(UiSceneViewID.Picture_Book_Main, new UiScene.PictureBookMenuMainView(), new UiScene.PictureBookMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.PictureBook_Item_DetailWindow, new UiScene.PictureBookDetaileWindowView(), new UiScene.PictureBookDetaileWindowViewModel());

        // EtcMenu_Information uses InformationView and InformationViewModel, which derive from the
        // web view base types. The model's parameterless Setup takes the Notice title and the
        // INFO_URL address from text tables.
        uiSceneManager.Register(UiSceneViewID.EtcMenu_Information, new UiScene.InformationView(), new UiScene.InformationViewModel());
        uiSceneManager.Register(UiSceneViewID.Help, new UiScene.HelpMenuView(), new UiScene.HelpMenuViewModel());

        // The diamond balance screen is registered under the id DaimondBalance_Main.
        uiSceneManager.Register(UiSceneViewID.DaimondBalance_Main, new UiScene.DiamondBalanceMenuView(), new UiScene.DiamondBalanceMenuViewModel());

        // The team block has fifteen entries, from Team_Create to Team_EmblemSelect. Each is
        // paired with the same-named team view and model types.
        uiSceneManager.Register(UiSceneViewID.Team_Create, new UiScene.TeamCreateMenuView(), new UiScene.TeamCreateMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_Main, new UiScene.TeamMenuMainView(), new UiScene.TeamMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_Setting, new UiScene.TeamSettingMenuView(), new UiScene.TeamSettingMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_BoardTop, new UiScene.TeamBoardTopMenuView(), new UiScene.TeamBoardTopMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_BoardCreate, new UiScene.TeamBoardCreateMenuView(), new UiScene.TeamBoardCreateMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_BoardDetail, new UiScene.TeamBoardDetailView(), new UiScene.TeamBoardDetailViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_ProfileWindow, new UiScene.TeamProfileWindowView(), new UiScene.TeamProfileWindowViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_MemberManagement, new UiScene.MemberManagementMenuView(), new UiScene.MemberManagementMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_List, new UiScene.TeamListView(), new UiScene.TeamListViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_MemberList, new UiScene.TeamMemberListView(), new UiScene.TeamMemberListViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_Donation, new UiScene.TeamDonationView(), new UiScene.TeamDonationViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_CardStatus, new UiScene.TeamCardStatusView(), new UiScene.TeamCardStatusViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_BuildingList, new UiScene.TeamBuildingListView(), new UiScene.TeamBuildingListViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_Home, new UiScene.TeamHomeView(), new UiScene.TeamHomeViewModel());
        uiSceneManager.Register(UiSceneViewID.Team_EmblemSelect, new UiScene.TeamEmblemSelectMenuView(), new UiScene.TeamEmblemSelectMenuViewModel());

        // Town_Another is paired with InOtherTownMenuView. That view fetches the
        // InOtherTownMenuViewModel created here. The model's Setup supplies the name, avatar id,
        // level and title id that the view's OnGoTown reads.
        uiSceneManager.Register(UiSceneViewID.Town_Another, new UiScene.InOtherTownMenuView(), new UiScene.InOtherTownMenuViewModel());
        // The battle block has twenty-three entries, from Battle_Main to Battle_HelperSelect. It
        // includes the login bonus windows, the help and cheer count windows, and the ranking
        // result, effect and promotion screens.
        uiSceneManager.Register(UiSceneViewID.Battle_Main, new UiScene.BattleMenuMainView(), new UiScene.BattleMenuMainViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestGroupSelect, new UiScene.BattleMenuQuestGroupSelectView(), new UiScene.BattleMenuQuestGroupSelectViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestGroupMapSelect, new UiScene.BattleMenuQuestGroupMapSelectView(), new UiScene.BattleMenuQuestGroupMapSelectViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_FriendSubMenu, new UiScene.BattleMenuFriendSubMenuView(), new UiScene.BattleMenuFriendSubMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestSelect, new UiScene.BattleMenuQuestSelectView(), new UiScene.BattleMenuQuestSelectViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestSelectForSingle, new UiScene.BattleMenuQuestSelectForSingleView(), new UiScene.BattleMenuQuestSelectForSingleViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuesfinoInfo, new UiScene.BattleMenuQuestInfoView(), new UiScene.BattleMenuQuestInfoViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestMatchingWindow, new UiScene.BattleMenuQuestMatchingView(), new UiScene.BattleMenuQuestMatchingViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_RoomList, new UiScene.BattleMenuRoomListView(), new UiScene.BattleMenuRoomListViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_RoomPasswodInput, new UiScene.BattleMenuRoomPasswordInputView(), new UiScene.BattleMenuRoomPasswordInputViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_SelectMatchingContent, new UiScene.BattleMenuSelectMatchingContentView(), new UiScene.BattleMenuSelectMatchingContentViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_RewardInfo, new UiScene.BattleMenuRewardInfoView(), new UiScene.BattleMenuRewardInfoViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestMapDetail, new UiScene.BattleMenuQuestMapDetailView(), new UiScene.BattleMenuQuestMapDetailViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_QuestInfoDetail, new UiScene.BattleMenuQuestInfoDetailView(), new UiScene.BattleMenuQuestInfoDetailViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_LogInBonusMainWindow, new UiScene.LogInBonusMenuView(), new UiScene.LogInBonusMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_LogInBonusDetailWindow, new UiScene.LogInBonusDetailView(), new UiScene.LogInBonusDetailViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_NumOfSelectedAsHelpInfoMainWindow, new UiScene.NumOfSelectedAsHelpMenuView(), new UiScene.NumOfSelectedAsHelpMenuViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_NumOfWareAskedToCheerandHaveSentCheerMainWindow, new UiScene.NumOfWareAskedToCheerView(), new UiScene.NumOfWareAskedToCheerViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_ResultOfRanking, new UiScene.RankingResultView(), new UiScene.RankingResultViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_ResultOfRankingEffect, new UiScene.RankingResultEffectView(), new UiScene.RankingResultEffectViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_PromotionAndDemotion, new UiScene.RankingPromotionDemotionView(), new UiScene.RankingPromotionDemotionViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_MultiBattleResume, new UiScene.MultiBattleResumeView(), new UiScene.MultiBattleResumeViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_HelperSelect, new UiScene.BattleMenuHelperSelectView(), new UiScene.BattleMenuHelperSelectViewModel());
        // The reagreement screens cover the terms of service and the review prompt.
        // InductionToReviewView reads the InductionToReviewViewModel registered with it, and that
        // model's Setup needs at least one review point.
        uiSceneManager.Register(UiSceneViewID.Reagreement_TermsOfService, new UiScene.TermsOfServiceView(), new UiScene.TermsOfServiceViewModel());
        uiSceneManager.Register(UiSceneViewID.Reagreement_InductionToReview, new UiScene.InductionToReviewView(), new UiScene.InductionToReviewViewModel());

        // Maintenance and Battle_TopMenu are registered last, after the reagreement entries.
        uiSceneManager.Register(UiSceneViewID.System_UnderMaintenance, new UiScene.UnderMaintenanceView(), new UiScene.UnderMaintenanceViewModel());
        uiSceneManager.Register(UiSceneViewID.Battle_TopMenu, new UiScene.BattleTopMenuView(), new UiScene.BattleTopMenuViewModel());
        // The result is true on every path that reaches this line, so it says nothing about which
        // registrations took effect.
        return true;
    }
}
