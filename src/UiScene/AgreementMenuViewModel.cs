/*
 * Records which Type was requested and passes the base Setup a URL from the URL text table and a
 * title from the common text table.
 */
using System;
using UnityEngine;

namespace UiScene
	{
	/// <summary>
	///  参照URLを表示するViewのViewModelクラス.
	/// </summary>
	public class AgreementMenuViewModel : UiSceneViewModelWebViewBase
		{
		#region Type of window
		/// <summary>
		/// 参照URLを表示するウィンドウのタイプ.
		/// </summary>
		public enum Type
			{
			Money,  //!< マネー.
			Shop,   //!< ゲームショップ.
			}
		#endregion


		public AgreementMenuViewModel()
			{
			}


		/// <summary>
		/// 参照URL.
		/// </summary>
		public string URL
			{
			get;
			private set;
			}

		/// <summary>
		/// 現在のタイプ. 
		/// </summary>
		public AgreementMenuViewModel.Type CurrentType
			{
			get;
			private set;
			}

		/// <summary>
		/// ViewModelをセットアップします.
		/// </summary>
		public void Setup (AgreementMenuViewModel.Type type)
			{
			this.CurrentType = type;

			string url = null;
			string titel = null;

			var urlTextTable = ResourceManager.UrlTextTable;
			// A Type value without a case leaves url and title null when they are handed to the
			// base Setup.
			switch (type)
				{
				case Type.Money:
					url = urlTextTable.GetText("AGREEMENT_SHOP_URL");
					titel = ResourceManager.CommonTextTable.GetText("CapitalPayment");
					break;

				case Type.Shop:
					url = urlTextTable.GetText("AGREEMENT_SHOP_URL");
					titel = ResourceManager.CommonTextTable.GetText("CapitalPayment");
					break;
				}
			this.Setup(url, titel, false);
			}
		}
	}
