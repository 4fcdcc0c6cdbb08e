using System;
using System.Collections.Generic;

namespace Machikoro
{
	/// <summary>
	/// サーバーが Set-Cookie で渡したクッキー (セッション) を覚えて、次の通信の Cookie ヘッダーにする
	/// </summary>
	public static class PlatformCookieClient
	{
		private static readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

		/// <summary>
		/// "name=value; name2=value2", or null while no cookie has been received.
		/// </summary>
		public static string CookieHeader
		{
			get
			{
				if (cookies.Count == 0)
				{
					return null;
				}
				var pairs = new List<string>();
				foreach (var kv in cookies)
				{
					pairs.Add(kv.Key + "=" + kv.Value);
				}
				return string.Join("; ", pairs.ToArray());
			}
		}

		/// <summary>
		/// Keeps the name=value part of each cookie of a Set-Cookie header (several may come joined
		/// by commas or new lines); the attributes after ';' are dropped.
		/// </summary>
		public static void OnSetCookie(string setCookie)
		{
			if (string.IsNullOrEmpty(setCookie))
			{
				return;
			}
			foreach (var cookie in setCookie.Split(new[] { '\n', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string pair = cookie.Split(';')[0].Trim();
				int eq = pair.IndexOf('=');
				if (eq <= 0 || pair.Substring(0, eq).Contains(" "))
				{
					continue;
				}
				cookies[pair.Substring(0, eq)] = pair.Substring(eq + 1);
			}
		}

		public static void Clear()
		{
			cookies.Clear();
		}
	}
}
