/*
 * Holds one notice post: its id, type, title, body text and the year, month and day it carries.
 */
namespace Information {
	// お知らせ投稿データ
	public class InformationData {
				// スプレッドシートのカラム定義と揃えます
				public int uniqueId;
				public int type;
				public string title;
				public string detail;
				public int year;
				public int month;
				public int day;
	}
}
