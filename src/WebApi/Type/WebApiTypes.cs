/*
 * Plain structs of public fields that group related values such as coin counts, drops, gacha
 * windows, stamina and units. They carry no methods. As value types, each assignment copies their
 * fields, though an array field such as Achive.gifts still refers to the same array.
 */
namespace WebApi.Type
{
	public struct Achive
	{
		public string iname;
		public string title;
		public Condition condition;
		public Drop[] gifts;
	}

	public struct Coin
	{
		public int free;
		public int bought;
	}

	public struct Condition
	{
		public int btlwin;
	}

	public struct Drop
	{
		public string iname;
		public int num;
		public int gold;
	}

	public struct File
	{
		public string name;
		public string hash;
	}

	public struct Gacha
	{
		public string iname;
		public long start_at;
		public long end_at;
		public string msg;
	}

	public struct Item
	{
		public string iname;
		public int num;
	}

	public struct QuestStage
	{
		public string sname;
		public int cost;
		public long endat;
		public string drop;
	}

	public struct Stamina
	{
		public int pt;
		public int max;
		public long at;
	}

	public struct Tuid
	{
		public string id;
		public long expried_at;
	}

	public struct Unit
	{
		public int iid;
		public string iname;
		public int exp;
		public int lv;
	}
}
