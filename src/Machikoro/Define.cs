namespace Machikoro
{
	/// <summary>
	/// Fixed sizes of the deck layout.
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// Building slots in one dice column of a deck (rows y 0-4, as the deck view model's open
		/// space table holds them).
		/// </summary>
		public const int DECK_BUILDING_LINE = 5;
	}
}
