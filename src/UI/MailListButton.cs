using UnityEngine;

namespace UI
{
	/// <summary>
	/// リストボタン
	/// </summary>
		public class MailListButton : EngineBehaviour
	{
		public MailListButtonRoot parent;
		
		private ulong dataId;
		
		/// <summary>
		/// 開始
		/// </summary>
		void Awake(){
		}
		
		/// <summary>
		/// Idをセット
		/// </summary>
		public void SetDataId( ulong Id ){
			dataId = Id;
		}
		
		/// <summary>
		/// Id取得
		/// </summary>
		public ulong GetDataId(){
			return dataId;
		}
		
		public MailListButtonRoot GetParent(){
			return parent;
		}
	}
}
