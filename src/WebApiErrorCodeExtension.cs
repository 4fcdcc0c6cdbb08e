/*
 * Sorts WebApiErrorCode values into categories for callers. Success means exactly OK, and the
 * other methods test whether a code belongs to a fixed set, such as fatal errors, sync errors,
 * expired quest lists or team join states. The sets are written as switch cases, so putting a code
 * into a category means adding a case here.
 */
using Machikoro;

public static class WebApiErrorCodeExtension
{
	public static bool IsSucceeded(this WebApiErrorCode code)
	{
		return (code == WebApiErrorCode.OK);
	}

	public static bool IsFailed(this WebApiErrorCode code)
	{
		// Relies on the enum's numeric order: only values above OK count as failures, so a value
		// below OK is neither succeeded nor failed.
		return (code > WebApiErrorCode.OK);
	}

	public static bool IsFatalError(this WebApiErrorCode code)
	{
		switch (code)
		{
		// RouteError falls through, together with the SYSTEM and PLAYER codes below it, to the
		// shared return of true.
		case WebApiErrorCode.RouteError:
			
		case WebApiErrorCode.SYSTEM_0001:
		case WebApiErrorCode.SYSTEM_0002:
		case WebApiErrorCode.SYSTEM_0003:
		case WebApiErrorCode.SYSTEM_0005:
		case WebApiErrorCode.SYSTEM_0006:
		case WebApiErrorCode.SYSTEM_0012:
		case WebApiErrorCode.SYSTEM_0013:
		case WebApiErrorCode.SYSTEM_0014:
		
		case WebApiErrorCode.PLAYER_0003:
		
			return true;
			
		default:
			
			return false;
		}
	}

	public static bool IsSyncError(this WebApiErrorCode code)
	{
		switch (code)
		{
		case WebApiErrorCode.PLAYER_0002:
		case WebApiErrorCode.PLAYER_0004:
		case WebApiErrorCode.PLAYER_0005:
		case WebApiErrorCode.PLAYER_0006:
		case WebApiErrorCode.PLAYER_0007:
		case WebApiErrorCode.PLAYER_0008:
		case WebApiErrorCode.PLAYER_0011:
		
		case WebApiErrorCode.DECK_0006:
		case WebApiErrorCode.DECK_0007:
		case WebApiErrorCode.DECK_0008:
		case WebApiErrorCode.DECK_0009:
		case WebApiErrorCode.DECK_0012:

		case WebApiErrorCode.FLAG_0002:
		case WebApiErrorCode.FLAG_0005:
			
		case WebApiErrorCode.ITEM_0002:
		case WebApiErrorCode.ITEM_0004:
		
		case WebApiErrorCode.CARD_0007:
		case WebApiErrorCode.CARD_0019:
			
			return true;
		
		default:
			
			return false;
		}
	}

	public static bool IsQuestListExpiredError(this WebApiErrorCode code)
	{
		switch (code)
		{
		case WebApiErrorCode.BATTLE_0012:
		case WebApiErrorCode.BATTLE_0013:
			return true;
		}

		return false;
	}

	/// <summary>
	/// Every code except OK is shown, including the codes that IsFatalError and IsSyncError also
	/// pick out.
	/// </summary>
	public static bool ShowsError(this WebApiErrorCode code)
	{
		switch (code)
		{
		case WebApiErrorCode.OK:
			
			return false;
		}

		return true;
	}

	public static bool IsTeamErrorAlreadyJoined(this WebApiErrorCode code)
	{
		return (code == WebApiErrorCode.TEAM_0006 || code == WebApiErrorCode.TEAM_0007);
	}

	public static bool IsTeamErrorNotJoined(this WebApiErrorCode code)
	{
		return (code == WebApiErrorCode.TEAM_0001);
	}
}
