/*
 * Asset exposing its CardEvolveRecipe array as BaseData for GetData.
 */
using UnityEngine;


public class SOCardEvolveRecipes : SOBase
{
	public Machikoro.CardEvolveRecipe[] Data;
	public override object BaseData {get{ return Data; }}


}
