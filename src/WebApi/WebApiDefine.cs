/*
 * Builds one request class for each server endpoint and turns each reply into client state. Each
 * class passes an ApiId and a bool to the AppWebApi base, then overrides only the hooks it needs:
 * AddGetParam for query values through WebApiManager.AddGetParam, AddPostParam for fields in a
 * JsonData body, ApiUrl to put ids into ApiUrlFormat, and ProcResponseBody to handle the reply.
 * Replies are read with LitJson's JsonMapper and written into the shared
 * Machikoro.MachikoroClient.ViewModel and its ServerModel, then shown through the view model's
 * Update methods. Many replies go to the shared AppWebApi helpers UpdatePlayerModel,
 * UpdateDeckModel and UpdateRefDeckModel. Login differs: it overrides ParseResponse and
 * ProcResponse, and it replaces ServerModel with a new MachikoroModel that the later handlers
 * write into.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// Asks for a token using the d_id and s_id stored in the view model, and passes the token from
    /// the reply to WebApiManager.OnToken.
    /// </summary>
    public class Token : AppWebApi
    {
        public Token()
            : base(ApiId.Token, false)
        {
            // Both ids are copied when the object is built, so changes made to the view model
            // after that are not sent by this instance.
            d_id = Machikoro.MachikoroClient.ViewModel.d_id;
            s_id = Machikoro.MachikoroClient.ViewModel.s_id;
        }

        public string d_id { get; private set; }
        public string s_id { get; private set; }
        public Token.Response response { get; private set; }

        /// <summary>
        /// Each call to WebApiManager.AddGetParam gets the query string by ref and adds one named
        /// value to it; d_id goes in before s_id.
        /// </summary>
        public override void AddGetParam(ref string param)
        {
            WebApiManager.AddGetParam(ref param, "d_id", d_id);
            WebApiManager.AddGetParam(ref param, "s_id", s_id);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            // When JsonMapper gives back null, OnToken is skipped but the method still returns OK.
            this.response = JsonMapper.ToObject<Token.Response>(bodyJson);
            if (this.response != null)
            {
                WebApiManager.OnToken(this, response.token);
            }
            return WebApiErrorCode.OK;
        }

        /// <summary>
        /// Only the "token" member of the reply body is mapped.
        /// </summary>
        public class Response
        {
            public string token;
        }
    }

    /// <summary>
    /// Sends the build version and the platform name. The reply body is not read, so any body that
    /// reaches ProcResponseBody gives OK.
    /// </summary>
    public class VersionCheck : AppWebApi
    {
        public VersionCheck()
            : base(ApiId.VersionCheck, false)
        {
        }

        /// <summary>
        /// Both base properties return true for this request; what they change is decided by the
        /// code that reads them.
        /// </summary>
        public override bool IsResolverApi { get { return true; } }
        public override bool HandlesLoginError { get { return true; } }

        public override void AddGetParam(ref string param)
        {
            // Unlike Token, which copies its ids in the constructor, the version and platform are
            // read each time the query is built.
            string versionId = BuildConfig.VersionId;
            string platform = Machikoro.MachikoroClient.PlatformName;
            WebApiManager.AddGetParam(ref param, "ver", versionId);
            WebApiManager.AddGetParam(ref param, "os", platform);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// Logs in with OS detail and an optional terms-of-service hash. It is one of the few requests
    /// here that pass true to the base, and it parses the whole response rather than only its body.
    /// </summary>
    public class Login : AppWebApi
    {
        /// <summary>
        /// A null or empty tosHash leaves contract_hash out of the POST body.
        /// </summary>
        public Login(string tosHash = null)
            : base(ApiId.Login, true)
        {
            this.TermsOfServiceHash = tosHash;
            // OSDetail is copied at construction, like the platform values in PlayerNew.
            this.OSDetail = Machikoro.MachikoroClient.OSDetail;
        }

        public string TermsOfServiceHash { get; private set; }
        public string OSDetail { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            // Example: new Login() posts only os_detail, while new Login("h") posts contract_hash
            // "h" and os_detail.
            if (!string.IsNullOrEmpty(TermsOfServiceHash))
            {
                param["contract_hash"] = TermsOfServiceHash;
            }
            param["os_detail"] = OSDetail;
        }

        /// <summary>
        /// Maps the raw text to Login.Response and then calls JsonMapper.Verify on it. If ToObject
        /// throws, null is returned. If Verify throws, the object that ToObject already built is
        /// still returned. Any exception is swallowed either way.
        /// </summary>
        protected override WebApiResponseBase ParseResponse(string wwwText)
        {
            Login.Response response = null;
            try
            {
                response = JsonMapper.ToObject<Login.Response>(wwwText);
                JsonMapper.Verify<Login.Response>(wwwText, response);
            }
            catch (Exception)
            {
            }
            return response;
        }

        protected override WebApiErrorCode ProcResponse(WebApiResponseBase responseBase)
        {
            // The as-cast yields null when the parsed object is not a Login.Response.
            var response = (responseBase as Login.Response);

            // ServerModel is replaced before the body is checked, so even the JsonParamError path
            // leaves a fresh, empty server model in place of the old one.
            Machikoro.MachikoroClient.ViewModel.ServerModel = new Machikoro.Model.MachikoroModel();

            var body = response.body;
            // A reply without a body fails here and nothing else is written.
            if (body == null)
            {
                return WebApiErrorCode.JsonParamError;
            }

            var result = WebApiErrorCode.OK;

			// LoginDate is set only when date_in_game parses. On failure it keeps whatever value
			// it had before.
			DateTime resultDate;
			string date_in_game = body.date_in_game;
			// AssumeUniversal reads a time with no offset as UTC. Without AdjustToUniversal,
			// TryParse gives back that instant as local time, and ToUniversalTime on the next line
			// turns it back into UTC before it becomes a Unix time.
			if (DateTime.TryParse (date_in_game, null, System.Globalization.DateTimeStyles.AssumeUniversal, out resultDate)) {
				DateTime dateInUTC = resultDate.ToUniversalTime ();
				Machikoro.MachikoroClient.ViewModel.LoginDate = Machikoro.MachikoroClient.DateTimeToUnixTime (dateInUTC);
			}

            // ResponseBody derives from MachikoroModel, so the whole login body goes through the
            // same player-model update the other requests use.
            AppWebApi.UpdatePlayerModel(body);

            // after_login_status is copied only when the reply has it; otherwise the new
            // ServerModel keeps its default.
            if (body.after_login_status != null)
            {
                Machikoro.MachikoroClient.ViewModel.ServerModel.after_login_status = body.after_login_status;
            }

            return result;
        }

        /// <summary>
        /// The login body is a full MachikoroModel with date_in_game added as a string for the
        /// parse above.
        /// </summary>
        [Serializable]
        public class ResponseBody : Machikoro.Model.MachikoroModel
        {
            public string date_in_game;
        }

        /// <summary>
        /// Wraps the body under "body" and derives from WebApiResponseBase so ParseResponse can
        /// return it to ProcResponse.
        /// </summary>
        [Serializable]
        public class Response : WebApiResponseBase
        {
            public Login.ResponseBody body;
        }
    }

    /// <summary>
    /// Fetches the checker result, which may be for one ranking, and refreshes the ranking and
    /// present-list views from it.
    /// </summary>
    public class Checker : AppWebApi
    {
        public Checker(ulong rankingId)
            : base(ApiId.Checker, false)
        {
            this.RankingId = rankingId;
        }

        public ulong RankingId { get; private set; }

        public override void AddGetParam(ref string param)
        {
            // A RankingId of 0 sends no ranking_id. For example, 12 adds ranking_id with the value
            // "12".
            if (RankingId > 0)
            {
                WebApiManager.AddGetParam(ref param, "ranking_id", RankingId.ToString());
            }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                Machikoro.Model.Checker resultChecker = null;
                // A null or empty body skips parsing, so resultChecker stays null and the next
                // steps store a new default Checker.
                if (!string.IsNullOrEmpty(bodyJson))
                {
                    resultChecker = JsonMapper.ToObject<Machikoro.Model.Checker>(bodyJson);
                }

                // チェッカー結果
                var vm = Machikoro.MachikoroClient.ViewModel;
                var model = vm.ServerModel;
                // ServerModel is read here without a null check, so Login's model must already be
                // set.
                model.checker = resultChecker ?? new Machikoro.Model.Checker();
                // present_list is set from the checker that was just stored, so it always matches
                // model.checker, including the default one.
                model.present_list = model.checker.present_list;
                // Both view refreshes run only after checker and present_list are assigned.
                vm.UpdateRankingResult();
                vm.UpdatePresentList();
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// Fetches the current player's data. Each set bit in flags asks for one section through a
    /// query key.
    /// </summary>
    public class Player : AppWebApi
    {
        /// <summary>
        /// Each value is one bit, so values can be combined with | and each matches exactly one
        /// FlagInfoList entry.
        /// </summary>
        [Flags]
        public enum Flags
        {
            None = 0,
            /// <summary>
            /// All is its own bit (0x1), not the union of the others, and sends only the "all" key.
            /// </summary>
            All = 0x1,
            Cards = 0x2,
            Items = 0x4,
            Flags = 0x8,
            PresentList = 0x10,
            MailList = 0x20,
            Ranking = 0x40,
            BattleSummary = 0x80,
            LoginBonuses = 0x100,
        }

        /// <summary>
        /// Links one flag bit to the query key sent for it.
        /// </summary>
        private class FlagInfo
        {
            public Player.Flags flag;
            public string key;

            public FlagInfo(Player.Flags flag, string key) 
            {
                this.flag = flag;
                this.key = key;
            }
        }

        /// <summary>
        /// The order of this array sets the order in which the keys are added to the query.
        /// </summary>
        private static Player.FlagInfo[] FlagInfoList = new Player.FlagInfo[] {
            new Player.FlagInfo(Flags.All, "all"),
            new Player.FlagInfo(Flags.Cards, "cards"),
            new Player.FlagInfo(Flags.Items, "items"),
            new Player.FlagInfo(Flags.Flags, "flags"),
            new Player.FlagInfo(Flags.PresentList, "present_list"),
            new Player.FlagInfo(Flags.MailList, "mail_list"),
            new Player.FlagInfo(Flags.Ranking, "ranking"),
            new Player.FlagInfo(Flags.BattleSummary, "battle_summary"),
            new Player.FlagInfo(Flags.LoginBonuses, "login_bonuses"),
        };

        /// <summary>
        /// Passed on to AppWebApi.UpdatePlayerModel with the reply body.
        /// </summary>
        private bool updatePlayerStatus;

        /// <summary>
        /// The Optional and DefaultParameterValue attributes give flags a default of Flags.All, as
        /// if it were declared "= Flags.All".
        /// </summary>
        public Player([Optional, DefaultParameterValue(Flags.All)]Player.Flags flags, bool updatePlayerStatus = false)
            : base(ApiId.Player, false)
        {
            this.flags = flags;
            this.updatePlayerStatus = updatePlayerStatus;
        }

        public Player.Flags flags { get; private set; }

        public override void AddGetParam(ref string param)
        {
            for (int i = 0; i < FlagInfoList.Length; ++i)
            {
                var fi = FlagInfoList[i];
                // Tests whole bits. Example: Cards | Ranking (0x42) adds "cards" and "ranking",
                // each set to "true". None adds nothing, because no entry is 0.
                if ((flags & fi.flag) == fi.flag)
                {
                    WebApiManager.AddGetParam(ref param, fi.key, "true");
                }
            }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson, updatePlayerStatus);
        }
    }

    /// <summary>
    /// Fetches another player's profile by id. The constructor arguments decide which of three
    /// ServerModel slots gets it.
    /// </summary>
    public class PlayerPlayerId : AppWebApi
    {
        /// <summary>
        /// The default battlePlayerIndex of -1 means no battle slot, so the profile goes to
        /// ref_player_profile.
        /// </summary>
        public PlayerPlayerId(ulong playerId, int battlePlayerIndex = -1, bool isHelperCard = false)
            : base(ApiId.PlayerPlayerId, false)
        {
            this.PlayerId = playerId;
            this.BattlePlayerIndex = battlePlayerIndex;
            this.IsHelperCard = isHelperCard;
        }

        public ulong PlayerId { get; private set; }

        public int BattlePlayerIndex { get; private set; }

        public bool IsHelperCard { get; private set; }

        public override void AddGetParam(ref string param)
        {
            // These three sections are always asked for, whatever the constructor arguments.
            WebApiManager.AddGetParam(ref param, "team", "true");
            WebApiManager.AddGetParam(ref param, "ranking", "true");
            WebApiManager.AddGetParam(ref param, "battle_summary", "true");
        }

        public override string ApiUrl
        {
            // PlayerId is put into ApiUrlFormat as argument {0}.
            get { return string.Format(ApiUrlFormat, PlayerId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                var response = JsonMapper.ToObject<PlayerPlayerId.Response>(bodyJson);
                var vm = Machikoro.MachikoroClient.ViewModel;
                var model = vm.ServerModel;
                // Routing example: IsHelperCard true with index 1 writes
                // help_card_player_profile[1]. IsHelperCard false with index 1 writes
                // battle_player_profiles[1]. Any index of -1 or below, even with IsHelperCard
                // true, goes to the last branch.
                if (this.IsHelperCard == true && this.BattlePlayerIndex >= 0)
                {
                    model.help_card_player_profile[this.BattlePlayerIndex] = response.player;
                }
                else if (this.BattlePlayerIndex >= 0)
                {
                    model.battle_player_profiles[this.BattlePlayerIndex] = response.player;
                }
                else
                {
                    // Only this branch also sets up the PlayerProfile view model; the battle and
                    // helper slots are stored without any view update.
                    model.ref_player_profile = response.player;
                    vm.PlayerProfile.Setup(response.player);
                }
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public Machikoro.Model.PlayerDataModel player;
        }
    }

    /// <summary>
    /// Fetches Num random players, 10 by default, to show in the town view.
    /// </summary>
    public class PlayerRandomTown : AppWebApi
    {
        public PlayerRandomTown(int num = 10)
            : base(ApiId.PlayerRandomTown, false)
        {
            this.Num = num;
        }

        public int Num { get; private set; }

        public override void AddGetParam(ref string param)
        {
            // Num is sent as its decimal text, for example "10".
            WebApiManager.AddGetParam(ref param, "num", Num.ToString());
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                var response = JsonMapper.ToObject<PlayerRandomTown.Response>(bodyJson);
                var model = Machikoro.MachikoroClient.ViewModel.ServerModel;
                // The new list replaces the previous town_people_profiles in full, and
                // UpdateTownPeople then refreshes the view from the model.
                model.town_people_profiles = response.player_list;
                var vm = Machikoro.MachikoroClient.ViewModel;
                vm.UpdateTownPeople();
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public Machikoro.Model.PlayerDataModel[] player_list;
        }
    }

    /// <summary>
    /// Creates a player for a device id. The returned d_id and s_id are only kept in response for
    /// the caller; nothing here writes them to the view model.
    /// </summary>
    public class PlayerNew : AppWebApi
    {
        public PlayerNew(string d_id)
            : base(ApiId.PlayerNew, false)
        {
            this.DId = d_id;
            this.Platform = Machikoro.MachikoroClient.PlatformName;
            this.OSDetail = Machikoro.MachikoroClient.OSDetail;
        }

        public string DId { get; private set; }

        public string Platform { get; private set; }

        public string OSDetail { get; private set; }

        public PlayerNew.Response response { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["d_id"] = this.DId;
            param["platform"] = this.Platform;
            // platform and os_detail come from the values copied in the constructor.
            param["os_detail"] = OSDetail;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                // A parse exception gives JsonParseError, and a null result gives JsonParamError,
                // so the caller can tell the two apart.
                this.response = JsonMapper.ToObject<PlayerNew.Response>(bodyJson);
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }

            if (this.response == null)
            {
                return WebApiErrorCode.JsonParamError;
            }

            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public string d_id;
            public string s_id;
        }
    }

    /// <summary>
    /// Posts a new name and merges the reply into the player model.
    /// </summary>
    public class PlayerRename : AppWebApi
    {
        public PlayerRename(string name)
            : base(ApiId.PlayerRename, false)
        {
            this.Name = name;
        }

        /// <summary>
        /// Name has a public setter and is read only when the POST body is built, so a change made
        /// before sending is what gets posted.
        /// </summary>
        public string Name { get; set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["new_name"] = this.Name;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Posts a new profile comment and merges the reply into the player model.
    /// </summary>
    public class PlayerComment : AppWebApi
    {
        public PlayerComment(string comment)
            : base(ApiId.PlayerComment, false)
        {
            this.Comment = comment;
        }

        public string Comment { get; set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["new_comment"] = this.Comment;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            var result = WebApiErrorCode.OK;
            try
            {
                // Response derives from MachikoroModel, so one parse feeds both the player update
                // and the warning flag.
                var r = JsonMapper.ToObject<PlayerComment.Response>(bodyJson);
                AppWebApi.UpdatePlayerModel(r);

                // When the server replaced banned words, the inherited Warning member is set while
                // the return value stays OK.
                if (r.warning_banned_word_replaced)
                {
                    this.Warning = WebApiErrorCode.WARNING_BANNED_WORD_REPLACED;
                }
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return result;
        }

        public class Response : Machikoro.Model.MachikoroModel
        {
            public bool warning_banned_word_replaced;
        }
    }

    /// <summary>
    /// Posts a new avatar id and merges the reply into the player model.
    /// </summary>
    public class PlayerAvatar : AppWebApi
    {
        public PlayerAvatar(int avatarId)
            : base(ApiId.PlayerAvatar, false)
        {
            this.AvatarId = avatarId;
        }

        public int AvatarId { get; set; }

        public override void AddPostParam(ref JsonData param)
        {
            // The id is stored in the JsonData as a long value.
            param["avatar_id"] = (long)AvatarId;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Posts a new dice id, stored as an int, and merges the reply into the player model.
    /// </summary>
    public class PlayerDice : AppWebApi
    {
        public PlayerDice(int diceId)
            : base(ApiId.PlayerDice, false)
        {
            this.DiceId = diceId;
        }

        public int DiceId { get; set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["dice_id"] = DiceId;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Sets the player title. The id goes into the URL, so there is no POST body, and the reply is
    /// merged into the player model.
    /// </summary>
    public class PlayerTitle : AppWebApi
    {
        public PlayerTitle(int titleId)
            : base(ApiId.PlayerTitle, false)
        {
            this.TitleId = titleId;
        }

        public int TitleId { get; set; }

        public override string ApiUrl
        {
            get
            {
                // The title id is turned into a PlayerTitle flag id before it becomes URL argument
                // {0}.
                var flags_id = Machikoro.FlagTypeUtils.IdToFlagId(Machikoro.FlagType.PlayerTitle, TitleId);
                return string.Format(ApiUrlFormat, flags_id);
            }
        }
        
        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Looks up one player by id and shows them as the whole search result.
    /// </summary>
    public class PlayerSearchSid : AppWebApi
    {
        public PlayerSearchSid(ulong playerId)
            : base(ApiId.PlayerSearchSid, false)
        {
            this.PlayerId = playerId;
        }

        public ulong PlayerId { get; private set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, PlayerId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                var vm = Machikoro.MachikoroClient.ViewModel;
                var response = JsonMapper.ToObject<PlayerSearchSid.Response>(bodyJson);
                // The single player is wrapped in a one-element array, so friends_search holds an
                // array just as it does after a name search.
                vm.ServerModel.friends_search = new Machikoro.Model.PlayerDataModel[] { response.player };
                vm.UpdateSearchList();
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public Machikoro.Model.PlayerDataModel player;
        }
    }

    /// <summary>
    /// Searches players by name and replaces the search list with the matches.
    /// </summary>
    public class PlayerSearchName : AppWebApi
    {
        public PlayerSearchName(string targetName)
            : base(ApiId.PlayerSearchName, false)
        {
            this.TargetName = targetName;
        }

        public string TargetName { get; private set; }

        public bool HasMoreResults { get; private set; }

        public override string ApiUrl
        {
            get
            {
                // EscapeURL percent-encodes the name so spaces and reserved characters can sit in
                // the URL path.
                var name = UnityEngine.WWW.EscapeURL(TargetName);
                return string.Format(ApiUrlFormat, name);
            }
        }

        /// <summary>
        /// Unlike PlayerSearchSid, nothing here is wrapped in try/catch, so a parse exception
        /// leaves this method instead of becoming JsonParseError.
        /// </summary>
        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            var vm = Machikoro.MachikoroClient.ViewModel;
            var response = JsonMapper.ToObject<PlayerSearchName.Response>(bodyJson);
            // The new list replaces friends_search in full before UpdateSearchList refreshes the
            // view.
            vm.ServerModel.friends_search = response.player_list;
            vm.UpdateSearchList();
            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public Machikoro.Model.PlayerDataModel[] player_list;
            public bool has_more_results;
        }
    }

    /// <summary>
    /// Reports a player with a message. The target id goes in both the URL and the body, and no
    /// reply hook is overridden, so the base handles the reply.
    /// </summary>
    public class PlayerTargetIdReport : AppWebApi
    {
        public PlayerTargetIdReport(ulong targetId, string message)
            : base(ApiId.PlayerTargetIdReport, false)
        {
            this.TargetId = targetId;
            this.Message = message;
        }

        public string Message { get; private set; }

        public ulong TargetId { get; private set; }

        /// <summary>
        /// TargetId becomes URL argument {0}.
        /// </summary>
        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, TargetId); }
        }

        public override void AddPostParam(ref JsonData param)
        {
            param["target_id"] = (int)TargetId;
            param["message"] = this.Message;
        }
    }

    /// <summary>
    /// Fetches the deck headers and applies them through UpdateDecksHeader.
    /// </summary>
    public class Decks : AppWebApi
    {
        public Decks() : base(ApiId.Decks, false)
        {
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return UpdateDecksHeader(bodyJson);
        }
    }

    /// <summary>
    /// Fetches every deck and applies them through UpdateDecksAll.
    /// </summary>
    public class DecksAll : AppWebApi
    {
        public DecksAll() : base(ApiId.DecksAll, false)
        {
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return UpdateDecksAll(bodyJson);
        }
    }

    /// <summary>
    /// Fetches one of the player's own decks and stores it at that deck's local index.
    /// </summary>
    public class DecksDeckIdGet : AppWebApi
    {
        public DecksDeckIdGet(ulong deck_id)
            : base(ApiId.DecksDeckIdGet, false)
        {
            this.deck_id = deck_id;
        }

        public ulong deck_id { get; private set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, deck_id); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            // The index is looked up when the reply arrives. If deck_id is not among the local
            // decks, GeneralError is returned and nothing is stored.
            var deckIndex = Machikoro.MachikoroClient.ViewModel.GetDeckIndex(deck_id);
            if (deckIndex < 0)
            {
                return WebApiErrorCode.GeneralError;
            }

            return AppWebApi.UpdateDeckModel(deckIndex, bodyJson);
        }
    }

    /// <summary>
    /// Saves one deck's name, map base, card layout and tiles, then stores the reply at that deck's
    /// local index.
    /// </summary>
    public class DecksDeckIdPost : AppWebApi
    {
        /// <summary>
        /// Only id and position of each card are posted; the other card fields are left out.
        /// </summary>
        public class PostDeckCard
        {
            public ulong id;
            public int x;
            public int y;
        }

        public DecksDeckIdPost(ulong deck_id, Machikoro.Model.DeckModel deck)
            : base(ApiId.DecksDeckIdPost, false)
        {
            // NormalizeFlagId runs on the caller's deck object itself before it is kept, so the
            // caller sees that change.
            deck.NormalizeFlagId();

            this.deck_id = deck_id;
            this.deck = deck;
        }

        public ulong deck_id { get; private set; }

        public Machikoro.Model.DeckModel deck { get; private set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, deck_id); }
        }

        public override void AddPostParam(ref JsonData param)
        {
            // One PostDeckCard is made for each card, in order; an empty card list gives a JSON
            // "[]".
            var src_cards = deck.cards;
            var postCards = new PostDeckCard[src_cards.Count];
            for (var i = 0; i < src_cards.Count; ++i)
            {
                var srcCard = src_cards[i];
                postCards[i] = new PostDeckCard()
                {
                    id = srcCard.id,
                    x = srcCard.x,
                    y = srcCard.y,
                };
            }

            var postDecorations = new PostDeckCard[0];	// API上は常に空で送る
            // The stored map_base id is turned into a TownBg flag id before it is posted.
            var mapBaseFlagId = Machikoro.FlagTypeUtils.IdToFlagId(Machikoro.FlagType.TownBg, deck.map_base);
            // cards, decorations and tiles are each turned into JSON text first and then set as
            // string fields, so the POST body carries them as strings that hold JSON.
            var cardsJson = JsonMapper.ToJson(postCards);
            var decorationsJson = JsonMapper.ToJson(postDecorations);
            var tilesJson = JsonMapper.ToJson(deck.tiles);

            // A null or empty name leaves the "name" field out, while the other four fields are
            // always sent.
            if (!string.IsNullOrEmpty(deck.name))
            {
                param["name"] = deck.name;
            }
            param["map_base"] = (long)mapBaseFlagId;
            param["cards"] = cardsJson;
            param["decorations"] = decorationsJson;
            param["tiles"] = tilesJson;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            // As in DecksDeckIdGet, a deck_id with no local index gives GeneralError and no
            // update.
            var deckIndex = Machikoro.MachikoroClient.ViewModel.GetDeckIndex(deck_id);
            if (deckIndex < 0)
            {
                return WebApiErrorCode.GeneralError;
            }

            return AppWebApi.UpdateDeckModel(deckIndex, bodyJson);
        }
    }

    /// <summary>
    /// Picks which deck is the ghost deck and which is displayed, then refreshes the deck headers
    /// from the reply.
    /// </summary>
    public class DecksDefault : AppWebApi
    {
        public DecksDefault(ulong ghost_deck_id, ulong view_deck_id)
            : base(ApiId.DecksDefault, false)
        {
            this.ghost_deck_id = ghost_deck_id;
            this.view_deck_id = view_deck_id;
        }

        public ulong ghost_deck_id { get; private set; }

        public ulong view_deck_id { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["ghost"] = ghost_deck_id;
            param["display"] = view_deck_id;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return UpdateDecksHeader(bodyJson);
        }
    }

    /// <summary>
    /// Fetches another player's display deck into the Display slot of the reference decks.
    /// </summary>
    public class DecksOthersPlayerIdDisplay : AppWebApi
    {
        public DecksOthersPlayerIdDisplay(ulong playerId)
            : base(ApiId.DecksOthersPlayerIdDisplay, false)
        {
            this.PlayerId = playerId;
        }

        public ulong PlayerId { get; private set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, PlayerId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdateRefDeckModel((int)RefDeckType.Display, bodyJson);
        }
    }

    /// <summary>
    /// Fetches another player's ghost deck into the Ghost slot of the reference decks.
    /// </summary>
    public class DecksOthersPlayerIdGhost : AppWebApi
    {
        public DecksOthersPlayerIdGhost(ulong playerId)
            : base(ApiId.DecksOthersPlayerIdGhost, false)
        {
            this.PlayerId = playerId;
        }

        public ulong PlayerId { get; private set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, PlayerId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdateRefDeckModel((int)RefDeckType.Ghost, bodyJson);
        }
    }

    /// <summary>
    /// Fetches a given deck of another player into the PlayerDecks slot of the reference decks.
    /// </summary>
    public class DecksOthersPlayerIdDecksDeckId : AppWebApi
    {
        public DecksOthersPlayerIdDecksDeckId(ulong playerId, ulong deckId)
            : base(ApiId.DecksOthersPlayerIdDecksDeckId, false)
        {
            this.PlayerId = playerId;
            this.DeckId = deckId;
        }

        public ulong PlayerId { get; private set; }

        public ulong DeckId { get; private set; }

        public override string ApiUrl
        {
            // PlayerId fills {0} and DeckId fills {1} of ApiUrlFormat.
            get { return string.Format(ApiUrlFormat, PlayerId, DeckId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdateRefDeckModel((int)RefDeckType.PlayerDecks, bodyJson);
        }
    }

    /// <summary>
    /// Collects town gold on the server, then takes it off the local town and refreshes the status
    /// bar.
    /// </summary>
    public class TownGetGold : AppWebApi
    {
        public TownGetGold(int gold, int count)
            : base(ApiId.TownGetGold, false)
        {
            this.Gold = gold;
            this.Count = count;
        }

        public int Gold { get; private set; }

        public int Count { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            var playerId = Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId;
            // The hash is built from the player id, Gold, Count and SendTicket at the time the
            // body is built, and is posted with the two values it covers.
            var hash = Machikoro.MachikoroClient.GetTownGoldHash(playerId, Gold, Count, SendTicket);

            param["gold"] = Gold;
            param["count"] = Count;
            param["hash"] = hash;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            Machikoro.Model.MachikoroModel response = null;
            try
            {
                // A successful parse is all that leads on to the local steps below. A parse
                // failure returns JsonParseError before local town gold is touched.
                response = JsonMapper.ToObject<Machikoro.Model.MachikoroModel>(bodyJson);
                var model = Machikoro.MachikoroClient.ViewModel.ServerModel;
                // 呼び出し後、チケットが切り替わるため所持金だけ更新する
                model.player.gold = response.player.gold;
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }

            // 本体からマイナス
            Machikoro.MachikoroClient.ServerCollectTownGold();
            // UpdateTownGold runs after ServerCollectTownGold, and the status bar is refreshed
            // last.
            Machikoro.MachikoroClient.UpdateTownGold();

            // ステータスバーの更新
            EngineSingleton<Machikoro.MachikoroClient>.Instance.RefreshPlayerStatus();

            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// Sells the listed cards and merges the reply into the player model.
    /// </summary>
    public class CardsSell : AppWebApi
    {
        public CardsSell(List<ulong> cardIds)
            : base(ApiId.CardsSell, false)
        {
            this.cardIds = cardIds;
        }

        public List<ulong> cardIds { get; set; }

        public CardsSell.Response response { get; private set; }

        public override void AddPostParam(ref JsonData param)
        {
            // The card ids are sent as one comma-separated string made by AppWebApi.ToCsv.
            param["sell_cards"] = AppWebApi.ToCsv(cardIds);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                // Response has no members, and a parse error here is ignored. The player update
                // below parses the same body again.
                this.response = JsonMapper.ToObject<CardsSell.Response>(bodyJson);
            }
            catch (Exception)
            {
            }
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }

        public class Response
        {
        }
    }

    /// <summary>
    /// Builds up a card with material cards, records the result pattern and merges the reply into
    /// the player model.
    /// </summary>
    public class CardsBuildup : AppWebApi
    {
        public CardsBuildup(ulong cardId, List<ulong> materialIds)
            : base(ApiId.CardsBuildup, false)
        {
            this.cardId = cardId;
            this.materialIds = materialIds;
        }

        public ulong cardId { get; set; }

        public List<ulong> materialIds { get; set; }

        public CardsBuildup.Response response { get; private set; }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, cardId);
            }
        }

        public override void AddPostParam(ref JsonData param)
        {
            param["add_cards"] = AppWebApi.ToCsv(materialIds);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                this.response = JsonMapper.ToObject<CardsBuildup.Response>(bodyJson);
                // If parsing throws, LastBuildUpResult keeps its old value, but the player model
                // is still updated.
                Machikoro.MachikoroClient.ViewModel.LastBuildUpResult = response.success_pattern;
            }
            catch (Exception)
            {
            }

            return AppWebApi.UpdatePlayerModel(bodyJson);
        }

        public class Response
        {
            public string success_pattern;
        }
    }

    /// <summary>
    /// Evolves a card with material cards; the target id goes in the URL and the material ids go in
    /// the body as CSV.
    /// </summary>
    public class CardsEvolve : AppWebApi
    {
        public CardsEvolve(ulong cardId, List<ulong> materialIds)
            : base(ApiId.CardsEvolve, false)
        {
            this.cardId = cardId;
            this.materialIds = materialIds;
        }

        public ulong cardId { get; set; }

        public List<ulong> materialIds { get; set; }

        public CardsEvolve.Response response { get; private set; }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, cardId);
            }
        }

        public override void AddPostParam(ref JsonData param)
        {
            param["add_cards"] = AppWebApi.ToCsv(materialIds);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                // Response has no members; the player update below does the real work from the
                // same body.
                this.response = JsonMapper.ToObject<CardsEvolve.Response>(bodyJson);
            }
            catch (Exception)
            {
            }
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }

        public class Response
        {
        }
    }

    /// <summary>
    /// Awakens a card with material cards and keeps the result pattern and the resulting card for
    /// the view.
    /// </summary>
    public class CardsAwaken : AppWebApi
    {
        public CardsAwaken(ulong cardId, List<ulong> materialIds)
            : base(ApiId.CardsAwaken, false)
        {
            this.cardId = cardId;
            this.materialIds = materialIds;
        }

        public ulong cardId { get; set; }

        public List<ulong> materialIds { get; set; }

        public CardsAwaken.Response response { get; private set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, cardId); }
        }

        public override void AddPostParam(ref JsonData param)
        {
            param["add_cards"] = AppWebApi.ToCsv(materialIds);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                this.response = JsonMapper.ToObject<CardsAwaken.Response>(bodyJson);
                var model = Machikoro.MachikoroClient.ViewModel;
                // The card view model is built before either field is set, so an exception while
                // building it leaves both old results as they were.
                var card = new Machikoro.CardViewModel(response.target_card);
                model.LastAwakenResult = response.success_pattern;
                model.LastAwakenResultCard = card;
            }
            catch (Exception)
            {
            }

            // The player model is updated even when the block above threw.
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }

        public class Response
        {
            public string success_pattern;
            public Machikoro.Model.CardModel target_card;
        }
    }

    /// <summary>
    /// Turns protection on for one card; the id goes in the URL, there is no body, and the reply
    /// goes through the player update.
    /// </summary>
    public class CardsCardIdProtectOn : AppWebApi
    {
        public CardsCardIdProtectOn(ulong cardId)
            : base(ApiId.CardsCardIdProtectOn, false)
        {
            this.cardId = cardId;
        }

        public ulong cardId { get; set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, cardId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Turns protection off for one card; apart from the ApiId it does the same as
    /// CardsCardIdProtectOn.
    /// </summary>
    public class CardsCardIdProtectOff : AppWebApi
    {
        public CardsCardIdProtectOff(ulong cardId)
            : base(ApiId.CardsCardIdProtectOff, false)
        {
            this.cardId = cardId;
        }

        public ulong cardId { get; set; }

        public override string ApiUrl
        {
            get { return string.Format(ApiUrlFormat, cardId); }
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Sends the listed card ids as a CSV "player_card_ids" field under ApiId.CardsNewFlgOff and
    /// merges the reply into the player model.
    /// </summary>
    public class CardsNewOff : AppWebApi
    {
        public CardsNewOff(List<ulong> cardIds)
            : base(ApiId.CardsNewFlgOff, false)
        {
            this.cardIds = cardIds;
        }

        public List<ulong> cardIds { get; set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["player_card_ids"] = AppWebApi.ToCsv(cardIds);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }

    /// <summary>
    /// Sends no parameters under ApiId.CardsNewFlgAllOff and merges the reply into the player
    /// model.
    /// </summary>
    public class CardsNewOffAll : AppWebApi
    {
        public CardsNewOffAll()
            : base(ApiId.CardsNewFlgAllOff, false)
        {
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return AppWebApi.UpdatePlayerModel(bodyJson);
        }
    }
}
