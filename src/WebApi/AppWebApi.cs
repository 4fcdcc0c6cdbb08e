/*
 * Sets every game server call from its ApiId alone: the constructor hands the base a URL template
 * from UrlFormatOf and a POST flag from IsPostOf. A POST body is the subclass's AddPostParam
 * output plus the send ticket. Replies pass ProcBaseResponse, where a version check stores the
 * server info, and CheckSystemError, which raises flags on the shared view model. Client-only ids
 * run through ExecClientOnly as a coroutine instead of a request. The static Update* helpers read
 * reply bodies and merge them into MachikoroClient.ViewModel.ServerModel, then refresh only the
 * view-model parts whose data arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
    /// <summary>
    /// Base of the game server's APIs. The URL and the method of each call follow from its ApiId:
    /// the words of the id name are the path ("DecksOthersPlayerIdGhost" -> "decks/others/{0}/ghost"),
    /// each "...Id" word is a value the subclass formats into ApiUrl. The host comes from the
    /// {RESOLVER_SERVER} (version check) or {ASSETS_HOME} (every other call) placeholder and the
    /// trailing {0} takes the query string, so IsWebApi stays false for all of them.
    /// The Co* ids run on the client only (Link, Photon, asset bundles): they have no URL and
    /// their work is done in PostProcessRoutine.
    /// </summary>
    public class AppWebApi : WebApiBase
    {
        /// <summary>
        /// These values index ServerModel.ref_decks in UpdateRefDeckModel. Max is one past the last
        /// slot.
        /// </summary>
        public enum RefDeckType
        {
            Display = 0,
            Ghost = 1,
            PlayerDecks = 2,
            Max = 3,
        }

        /// <summary>
        /// Placed between the host placeholder and the derived path.
        /// </summary>
        public const string ApiRoot = "api/";

        // ApiUrl を上書きして値を埋め込むが、名前に ...Id を持たない API の値の数
        private static readonly Dictionary<ApiId, int> ExtraUrlParams = new Dictionary<ApiId, int>()
        {
            { ApiId.ShopList, 1 },
            { ApiId.ShopBuy, 1 },
            { ApiId.PlayerTitle, 1 },
            { ApiId.PlayerSearchSid, 1 },
            { ApiId.PlayerSearchName, 1 },
            { ApiId.CardsBuildup, 1 },
            { ApiId.CardsEvolve, 1 },
            { ApiId.CardsAwaken, 1 },
            { ApiId.TeamCardBuildUp, 1 },
            { ApiId.TeamCardCreate, 1 },
        };

        // GET で送る API (それ以外は POST で JSON を送る)
        private static readonly HashSet<ApiId> GetApis = new HashSet<ApiId>()
        {
            ApiId.Token, ApiId.VersionCheck, ApiId.Checker,
            ApiId.Player, ApiId.PlayerPlayerId, ApiId.PlayerSearchSid, ApiId.PlayerSearchName, ApiId.PlayerRandomTown,
            ApiId.Decks, ApiId.DecksAll, ApiId.DecksDeckIdGet,
            ApiId.DecksOthersPlayerIdDisplay, ApiId.DecksOthersPlayerIdGhost, ApiId.DecksOthersPlayerIdDecksDeckId,
            ApiId.Quests, ApiId.BattleComRecall, ApiId.BattleMultiRecall, ApiId.BattleHelperList,
            ApiId.BattleReplayList, ApiId.BattleReplayPlayerIdBattleId, ApiId.BattleReplayPlayerIdList,
            ApiId.TutorialStatus, ApiId.ShopList, ApiId.ShopStatus, ApiId.GachaList, ApiId.Ranking,
            ApiId.Friends, ApiId.FriendsRequesting, ApiId.FriendsRequested, ApiId.FriendsAll,
            ApiId.Team, ApiId.TeamTeamId, ApiId.TeamBoardList, ApiId.TeamBoardBoardIdMessages, ApiId.TeamCardList,
            ApiId.PresentList, ApiId.MailList, ApiId.CardBooksList, ApiId.FirebaseToken, ApiId.ChatPlayerList,
            ApiId.Missions, ApiId.MissionsMissionCounters, ApiId.Items, ApiId.Mutes, ApiId.LoginBonusesList,
            ApiId.Flags, ApiId.TeamTeamFlagsList, ApiId.Banners, ApiId.DeliveryMaster, ApiId.ScheduleBuffEffect,
        };

        /// <summary>
        /// Subclasses pass only the id. The template and the HTTP method are derived from it, so
        /// renaming an ApiId member changes its URL.
        /// </summary>
        protected AppWebApi(ApiId apiId, bool isNewVersion = false)
            : base(apiId, UrlFormatOf(apiId), IsPostOf(apiId), false, isNewVersion)
        {
        }

        public static bool IsClientOnly(ApiId apiId)
        {
            string name = apiId.ToString();
            // Dummy is always client-only. Otherwise the name must start with "Co" followed by a
            // capital: "CoLink" qualifies, but a name such as "Color" would not, because its third
            // letter is lowercase.
            return apiId == ApiId.Dummy || (name.Length > 2 && name.StartsWith("Co") && char.IsUpper(name[2]));
        }

        public static bool IsPostOf(ApiId apiId)
        {
            // Client-only ids are never POST, ids in GetApis are GET, and every other id is POST.
            return !IsClientOnly(apiId) && !GetApis.Contains(apiId);
        }

        /// <summary>
        /// The path of an API under the server root, with {0}, {1} ... for the values in the URL.
        /// </summary>
        public static string PathOf(ApiId apiId)
        {
            if (IsClientOnly(apiId))
            {
                return string.Empty;
            }
            string name = apiId.ToString();
            // GET と POST で同じ URL を使う
            if (apiId == ApiId.DecksDeckIdGet || apiId == ApiId.DecksDeckIdPost)
            {
                name = "DecksDeckId";
            }
            // Splits before each capital that follows a lowercase letter or digit, so a run of
            // capitals stays one word. Example: "TeamTeamId" becomes Team, Team, Id, which gives
            // "team/{0}".
            string[] words = Regex.Split(name, "(?<=[a-z0-9])(?=[A-Z])");
            var segments = new List<string>();
            int valueCount = 0;
            for (int i = 0; i < words.Length; ++i)
            {
                // A word followed by "Id" is replaced, together with that Id, by the next numbered
                // placeholder; the word itself never appears in the path. Example:
                // "DecksOthersPlayerIdDecksDeckId" becomes "decks/others/{0}/decks/{1}".
                if (i + 1 < words.Length && words[i + 1] == "Id")
                {
                    segments.Add("{" + (valueCount++) + "}");
                    ++i;
                }
                else
                {
                    segments.Add(words[i].ToLowerInvariant());
                }
            }
            int extra;
            // Extra values are numbered after the named ones. Example: ShopBuy has no Id words and
            // gets one extra slot, giving "shop/buy/{0}".
            if (ExtraUrlParams.TryGetValue(apiId, out extra))
            {
                for (int i = 0; i < extra; ++i)
                {
                    segments.Add("{" + (valueCount++) + "}");
                }
            }
            return string.Join("/", segments.ToArray());
        }

        /// <summary>
        /// The URL template WebApiManager fills. A path holding values is formatted once more by
        /// the subclass's ApiUrl, so its host placeholder and query slot are escaped.
        /// </summary>
        public static string UrlFormatOf(ApiId apiId)
        {
            if (IsClientOnly(apiId))
            {
                return string.Empty;
            }
            string path = PathOf(apiId);
            // Besides VersionCheck, AimingLinkRestore also goes to the resolver host.
            string host = (apiId == ApiId.VersionCheck || apiId == ApiId.AimingLinkRestore) ? "{RESOLVER_SERVER}" : "{ASSETS_HOME}";
            if (path.Contains("{"))
            {
                // Example: "team/{0}" becomes "{{ASSETS_HOME}}api/team/{0}{{0}}". The subclass's
                // string.Format with team id 42 then yields "{ASSETS_HOME}api/team/42{0}", the
                // same shape as a template without values.
                return "{" + host + "}" + ApiRoot + path + "{{0}}";
            }
            // Example: "quests" becomes "{ASSETS_HOME}api/quests{0}", which needs no further
            // formatting.
            return host + ApiRoot + path + "{0}";
        }

        //------------------------------------------------------------------ common processing

        // POST の本文: 各 API のパラメータに、送信チケット (ハッシュの照合に使う) を加えた JSON
        public override string GetPostJson()
        {
            JsonData param = new JsonData();
            AddPostParam(ref param);
            // Set after AddPostParam, so it overwrites any "ticket" key the subclass wrote.
            param["ticket"] = SendTicket;
            return param.ToJson();
        }

        // バージョン確認の応答は接続先などの情報を持つ
        protected override WebApiErrorCode ProcBaseResponse(WebApiResponseBase response, WebApiErrorCode errorCode, string wwwText, string wwwError)
        {
            WebApiErrorCode result = base.ProcBaseResponse(response, errorCode, wwwText, wwwError);
            // Only an OK version check with a non-empty body is read further. Every other reply
            // keeps the base result.
            if (result == WebApiErrorCode.OK && ApiId == ApiId.VersionCheck && response != null && !string.IsNullOrEmpty(response.body_json))
            {
                var version = JsonMapper.ToObject<MachikoroVersionModel>(response.body_json);
                // A version reply without host_api turns OK into JsonParamError, and the view
                // model is left untouched.
                if (version == null || string.IsNullOrEmpty(version.host_api))
                {
                    return WebApiErrorCode.JsonParamError;
                }
                var vm = MachikoroClient.ViewModel;
                vm.VersionModel = version;
                vm.AssetVersion = version.ver;
            }
            return result;
        }

        protected override void CheckSystemError(string clientVersion)
        {
            var vm = MachikoroClient.ViewModel;
            // Each system error raises its own flag on the shared view model, and maintenance also
            // keeps the server message. Other errors change nothing here.
            switch (Error)
            {
            case WebApiErrorCode.SystemServerMaintenance:
                vm.IsServerMaintenance = true;
                vm.MaintenanceMessage = ResponseMessage;
                break;
            case WebApiErrorCode.SystemAppVersionExpired:
                vm.IsAppVersionExpired = true;
                break;
            case WebApiErrorCode.SystemAssetBundleExpired:
                vm.IsAssetBundleExpired = true;
                break;
            case WebApiErrorCode.SystemDayChanged:
                vm.IsDayChanged = true;
                break;
            }
        }

        /// <summary>
        /// Runs a client-only (Co*) API: its PostProcessRoutine does the work and sets Error.
        /// </summary>
        public IEnumerator ExecClientOnly()
        {
            // Error is reset first, so a value left by an earlier run cannot leak into this one. A
            // null routine goes straight to OnFinished.
            Error = WebApiErrorCode.OK;
            PreConnectionProcess();
            IEnumerator routine = PostProcessRoutine();
            if (routine != null)
            {
                yield return EngineSingleton<WebApiManager>.Instance.StartCoroutine(routine);
            }
            OnFinished();
        }

        //------------------------------------------------------------------ helpers

        public static string ToCsv<T>(IEnumerable<T> values)
        {
            // Both null and empty input give an empty string. The invariant culture keeps 1.5 as
            // "1.5" in any locale, so [1, 1.5] becomes "1,1.5".
            if (values == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            foreach (var v in values)
            {
                if (sb.Length > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Link library results keep their names: ERROR_NETWORK -> LinkLib_ERROR_NETWORK, the later
        /// ones (ERROR_CONSUME_FAILURE ...) -> LINK_ERROR_CONSUME_FAILURE; SUCCESS is OK.
        /// </summary>
        public static WebApiErrorCode LinkErrorCodeToWebApiErrorCode(LinkErrorHandle.ResultCode resultCode)
        {
            string name = resultCode.ToString();
            if (name == "SUCCESS")
            {
                return WebApiErrorCode.OK;
            }
            WebApiErrorCode code;
            // Example: ERROR_NETWORK tries LinkLib_ERROR_NETWORK first, then LINK_ERROR_NETWORK. A
            // name matching neither becomes LinkLib_ERROR_UNKNOWN.
            if (Enum.TryParse("LinkLib_" + name, out code) || Enum.TryParse("LINK_" + name, out code))
            {
                return code;
            }
            return WebApiErrorCode.LinkLib_ERROR_UNKNOWN;
        }

        //------------------------------------------------------------------ server model

        public static WebApiErrorCode UpdatePlayerModel(string bodyJson, bool updatePlayerStatus = true)
        {
            MachikoroModel body;
            WebApiErrorCode read = ReadBody(bodyJson, out body);
            // A parse or empty-body error is returned as is, and the shared model is not changed.
            if (read != WebApiErrorCode.OK)
            {
                return read;
            }
            UpdatePlayerModel(body, updatePlayerStatus);
            return WebApiErrorCode.OK;
        }

        public static void UpdatePlayerModel(MachikoroModel body, bool updatePlayerStatus)
        {
            UpdatePlayerModel(body);
            // The merge always happens. Only the player status change notice depends on the flag.
            if (updatePlayerStatus)
            {
                MachikoroClient.ViewModel.OnPlayerStatusChanged();
            }
        }

        /// <summary>
        /// The player's status alone (a reply that changes only coins, gems, exp ...).
        /// </summary>
        public static void UpdatePlayerModel(PlayerStatus player)
        {
            UpdatePlayerModel(new MachikoroModel { player = player }, true);
        }

        /// <summary>
        /// Copies each member the reply holds (not null) into the shared server model, then
        /// refreshes the views of what changed.
        /// </summary>
        public static void UpdatePlayerModel(MachikoroModel body)
        {
            var vm = MachikoroClient.ViewModel;
            var model = vm.ServerModel;
            // Reflection over the public instance fields: only reference-type fields present in
            // the reply are copied, and value-type fields are never copied. Example: a reply
            // holding only player and mail_list replaces those two and keeps every other member.
            foreach (FieldInfo field in typeof(MachikoroModel).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(body);
                if (value != null && !field.FieldType.IsValueType)
                {
                    field.SetValue(model, value);
                }
            }
            // A reply with a new deck header but no decks keeps the stored decks, resized to the
            // header's count.
            if (body.deck_header != null && body.decks == null)
            {
                model.decks = ResizeDecks(model.decks, body.deck_header.deck_list);
            }
            if (body.player_cards != null) vm.ResetCachedCardViewModels();
            if (body.player_items != null) vm.UpdateMiscItemList();
            if (body.present_list != null) vm.UpdatePresentList();
            if (body.mail_list != null) vm.UpdateMailList();
            if (body.having_flags != null) vm.UpdatePlayerFlagList();
            if (body.quest_list != null) vm.UpdateQuestStatusList();
            if (body.card_book_list != null) vm.UpdateCardBookList();
            if (body.login_bonuses != null) vm.SetupLoginBonusViewModel();
            if (body.my_team != null) vm.UpdateTeamDatas();
            if (body.player != null) vm.PlayerInfo.Refresh();
            if (body.decks != null)
            {
                for (int i = 0; i < body.decks.Length; ++i)
                {
                    // Only deck slots present in the reply refresh their view models.
                    if (body.decks[i] != null) vm.UpdateDeckViewModel(i);
                }
            }
        }

        private static DeckModel[] ResizeDecks(DeckModel[] decks, DeckHeaderModel[] headers)
        {
            // Example: 3 stored decks and 5 headers give 5 slots, with the last 2 null. 5 stored
            // decks and 3 headers keep the first 3. Null headers give an empty array.
            int count = (headers != null) ? headers.Length : 0;
            var result = new DeckModel[count];
            if (decks != null)
            {
                Array.Copy(decks, result, Math.Min(count, decks.Length));
            }
            return result;
        }

        protected WebApiErrorCode UpdateDecksHeader(string bodyJson)
        {
            DecksModel header;
            WebApiErrorCode read = ReadBody(bodyJson, out header);
            if (read != WebApiErrorCode.OK)
            {
                return read;
            }
            // A header without deck_list is rejected, and nothing is stored.
            if (header.deck_list == null)
            {
                return WebApiErrorCode.JsonParamError;
            }
            var model = MachikoroClient.ViewModel.ServerModel;
            model.deck_header = header;
            model.decks = ResizeDecks(model.decks, header.deck_list);
            return WebApiErrorCode.OK;
        }

        protected WebApiErrorCode UpdateDecksAll(string bodyJson)
        {
            MachikoroModel body;
            WebApiErrorCode read = ReadBody(bodyJson, out body);
            if (read != WebApiErrorCode.OK)
            {
                return read;
            }
            // The full deck reply must hold both the header and the decks before it is merged like
            // any other reply.
            if (body.deck_header == null || body.decks == null)
            {
                return WebApiErrorCode.JsonParamError;
            }
            UpdatePlayerModel(body);
            return WebApiErrorCode.OK;
        }

        // A response body read as T: a parse error, or a missing body, answers its error code.
        static WebApiErrorCode ReadBody<T>(string bodyJson, out T body) where T : class
        {
            try
            {
                // A throw from JsonMapper becomes JsonParseError. A parse that yields null becomes
                // JsonParamError. Callers can rely on body being non-null only when OK is
                // returned.
                body = JsonMapper.ToObject<T>(bodyJson);
            }
            catch (Exception)
            {
                body = null;
                return WebApiErrorCode.JsonParseError;
            }
            return body == null ? WebApiErrorCode.JsonParamError : WebApiErrorCode.OK;
        }

        public static WebApiErrorCode UpdateDeckModel(int deckIndex, string bodyJson)
        {
            DeckModel deck;
            WebApiErrorCode read = ReadBody(bodyJson, out deck);
            if (read != WebApiErrorCode.OK)
            {
                return read;
            }
            var vm = MachikoroClient.ViewModel;
            var model = vm.ServerModel;
            // Grows the array to deckIndex + 1 when it is too short, keeping the stored decks.
            // Example: 2 stored decks and index 4 give 5 slots, with slots 2 and 3 null.
            if (model.decks == null || deckIndex >= model.decks.Length)
            {
                var decks = new DeckModel[deckIndex + 1];
                if (model.decks != null)
                {
                    Array.Copy(model.decks, decks, model.decks.Length);
                }
                model.decks = decks;
            }
            model.decks[deckIndex] = deck;
            vm.UpdateDeckViewModel(deckIndex);
            return WebApiErrorCode.OK;
        }

        public static WebApiErrorCode UpdateRefDeckModel(int refDeckType, string bodyJson)
        {
            DeckModel deck;
            WebApiErrorCode read = ReadBody(bodyJson, out deck);
            if (read != WebApiErrorCode.OK)
            {
                return read;
            }
            var vm = MachikoroClient.ViewModel;
            // refDeckType is used as an index into ref_decks, matching the RefDeckType values.
            vm.ServerModel.ref_decks[refDeckType] = deck;
            vm.UpdateRefDeckViewModel(refDeckType);
            return WebApiErrorCode.OK;
        }

        protected void SetBattleModel(Machikoro.Model.Battle battle, bool isMulti)
        {
            var model = MachikoroClient.ViewModel.ServerModel;
            // Replaces only the current battle of the chosen kind. The other kind's battle stays
            // as it was.
            if (isMulti)
            {
                model.current_multi_battle = battle;
            }
            else
            {
                model.current_com_battle = battle;
            }
        }

        /// <summary>
        /// The battle in progress is over: it is dropped, and its result (null when the battle
        /// failed) is kept for the result screens.
        /// </summary>
        protected void SetBattleResultModel(BattleResult result, bool isMulti)
        {
            var model = MachikoroClient.ViewModel.ServerModel;
            if (isMulti)
            {
                // The recall entry of that kind is cleared as well, while the other kind's battles
                // stay. last_battle_result is shared by both kinds, so it always takes the newest
                // result.
                model.current_multi_battle = null;
                model.recall_multi_battle = null;
            }
            else
            {
                model.current_com_battle = null;
                model.recall_com_battle = null;
            }
            model.last_battle_result = result;
        }
    }
}
