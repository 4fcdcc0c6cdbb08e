/*
 * Holds a row with a unique id and a title.
 */
using UnityEngine;
using Machikoro;

namespace Machikoro {
	public class EtcAnotherData {
		// スプレッドシートのカラム定義と揃えます
		public int uniqueId;
		public string title;
	}
}
