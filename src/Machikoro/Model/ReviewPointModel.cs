/*
 * A review prompt: label, message, OK and cancel texts, a point string and an enabled flag. The
 * field is spelled enebled, and its JSON key maps by that exact spelling.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// レビュー依頼
	/// </summary>
	[Serializable]
	public class ReviewPointModel
	{
		public int id;
		public string label;
		public string text;
		public string ok_text;
		public string cancel_text;
		public string point;
		public bool enebled;
	}
}
