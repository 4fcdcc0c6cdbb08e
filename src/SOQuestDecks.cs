/*
 * Asset exposing its DeckData array as BaseData for GetData.
 */
using UnityEngine;

public class SOQuestDecks : SOBase
{
	public Machikoro.DeckData[] Data;
	public override object BaseData {get{ return Data; }}


}
