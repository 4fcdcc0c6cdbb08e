/*
 * Converts a LoginBonusModel into display data: the bonus type from its string code, the position
 * of the latest reward within its page, the end time as Unix time, and the current and next pages
 * as jagged arrays of ItemModelEx, one wrapper per reward.
 */
using Machikoro.Model;

namespace Machikoro
{
	public class LoginBonusViewModel
	{
		// CONSTRUCTOR
		public LoginBonusViewModel ()
		{
		}

		// ログインボーナスID.
		public int Id { get; private set; }
		// ログインボーナスタイプ.
		public LoginBonusType LoginBonusType { get; private set; }
		// 累計日数.
		public int TotalRewardIndex { get; private set; }
		// 1ページ報酬数.
		public int PageSize { get; private set; }
		// ページ内累計日数.
		public int RewardIndexInPage { get; private set; }
		// 今ページ分.
		public Model.ItemModelEx[][] CurrentPage { get; private set; }
		// 次ページ分.
		public Model.ItemModelEx[][] NextPage { get; private set; }
		// 終了日時.
		public long EndAt  { get; private set; }


		public void Setup(Model.LoginBonusModel model)
		{
			Id = model.id;
			LoginBonusType = StringToLoginBonusType(model.type);
			// rewards_count is a 1-based count turned into a 0-based index. With 12 rewards and a
			// page size of 5, TotalRewardIndex is 11 and RewardIndexInPage is 11 % 5 = 1. A page
			// size of 0 throws DivideByZeroException.
			TotalRewardIndex = model.rewards_count - 1;
			PageSize = model.page_size;
			RewardIndexInPage = TotalRewardIndex % PageSize;
			// Both pages are cleared first, so a null current or next in the model leaves them
			// null instead of holding pages from an earlier Setup.
			CurrentPage = null;
			NextPage = null;
			EndAt = MachikoroClient.IsoTimeToUnixTime(model.end_at);

			if (model.current != null) {
				int pageCount = model.current.SafeLength();
				var page = new Machikoro.Model.ItemModelEx[pageCount][];
				for (int pc = 0; pc < pageCount; ++pc) {
					var p = model.current[pc];
					int rewardCount = p.SafeLength();
					var rewards = new Machikoro.Model.ItemModelEx[rewardCount];
					for (int rc = 0; rc < rewardCount; ++rc) {
						// Each reward is wrapped in a new ItemModelEx; NextPage below is built the
						// same way from model.next.
						rewards[rc] = new Machikoro.Model.ItemModelEx(p[rc]);
					}
					page[pc] = rewards;
				}
				CurrentPage = page;
			}
			
			if (model.next != null) {
				int pageCount = model.next.SafeLength();
				var page = new Machikoro.Model.ItemModelEx[pageCount][];
				for (int pc = 0; pc < pageCount; ++pc) {
					var p = model.next[pc];
					int rewardCount = p.SafeLength();
					var rewards = new Machikoro.Model.ItemModelEx[rewardCount];
					for (int rc = 0; rc < rewardCount; ++rc) {
						rewards[rc] = new Machikoro.Model.ItemModelEx(p[rc]);
					}
					page[pc] = rewards;
				}
				NextPage = page;
			}
		}
		
		//文字列からEnumに変換.
		public static LoginBonusType StringToLoginBonusType(string s) {
			// Any unknown string, including null, maps to LoginBonusType.None.
			switch (s) {
			case "normal":
				return LoginBonusType.Normal;
			case "passport":
				return LoginBonusType.Passport;
			case "event":
				return LoginBonusType.Event;
			default:
				return LoginBonusType.None;
			}
		}
	}
}
