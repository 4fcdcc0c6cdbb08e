/*
 * Lists the two colours a button can be given.
 */
namespace UI
{
	public enum EButtonColor
	{
		/// <summary>
		/// Blue is value zero, so an unassigned EButtonColor field reads as Blue.
		/// </summary>
		Blue,
		Red
	}
}
