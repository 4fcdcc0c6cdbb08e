/*
 * Sends a cheer to one friend by id and applies the reply to the shared server model. The reply's
 * cheer block becomes ResponceData. The target is marked as cheered in both the friends and
 * muted-friends lists, and the player's sent count is overwritten. Diamond balances are copied
 * only when the sender status is success. The cheer state view is refreshed last.
 */
using System.Linq;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
	public class FriendsCheer : AppWebApi
	{
		/// <summary>
		/// タグレスポンスデータ
		/// </summary>
		public FriendCheerViewModel ResponceData;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FriendsCheer(ulong targetId) : base(ApiId.FriendsCheer, false)
		{ TargetId = targetId; }

		public ulong TargetId { get; private set; }
		
		//==========================================================================================
		
		public override void AddPostParam(ref JsonData param)
		{
			param["target_id"] = TargetId;
		}
		
		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			var response = JsonMapper.ToObject<Response>(bodyJson);
			ResponceData = new FriendCheerViewModel(response.cheer);

			// 友達のデータ
			PlayerDataModel friendData = viewModel.ServerModel.friends_friends
				.FirstOrDefault(a => a.id == TargetId);
			
			if (friendData != null) {
				// 送信済みフラグ
				friendData.cheer.cheered = true;
			}

			// ミュート中の友達のデータ
			friendData = viewModel.ServerModel.friends_mute
				.FirstOrDefault(a => a.id == TargetId);

			if (friendData != null) {
				// 送信済みフラグ
				friendData.cheer.cheered = true;
			}

			// プレイヤーの応援さした数を更新する
			viewModel.ServerModel.player.cheer.sent_count = ResponceData.SentCount;

			// Diamond counts are copied from the reply only when SenderStatus is success.
			if (ResponceData.SenderStatus == FriendCheerState.success) {
				// 無償ダイヤ　購入
				viewModel.ServerModel.player.diamond_free   = response.player.diamond_free;
				viewModel.ServerModel.player.diamond_ios    = response.player.diamond_ios;
                viewModel.ServerModel.player.diamond_android= response.player.diamond_android;
            }
			// 応援状態数を更新する
			viewModel.UpdateCheerState();

			return WebApiErrorCode.OK;
		}

		//==========================================================================================
		
		/// <summary>応答JSONに相当するクラスです。</summary>
		public class Response
		{
			public PlayerStatus player;
			public PlayerDataModel target_player;
			public FriendCheerModel cheer;
		}
	}
}
