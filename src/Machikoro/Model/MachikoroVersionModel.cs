/*
 * The version check reply: server version and asset names, host addresses for the API, download,
 * site, news, Photon, Firebase and link services, the Photon app id and region, link credentials,
 * and a contract hash.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// バージョン確認の応答: 接続先と規約
	/// </summary>
	[Serializable]
	public class MachikoroVersionModel
	{
		public string ver;
		public string assets;
		public string host_api;
		public string host_dl;
		public string host_site;
		public string host_news;
		public string host_photon;
		public string host_firebase;
		public string host_link;
		public string photon_app_id;
		public string photon_region;
		public string link_access_token;
		public string link_base64_public_key;
		public string contract_hash;
	}
}
