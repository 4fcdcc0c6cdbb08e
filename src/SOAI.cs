using UnityEngine;

public class SOAI : SOBase
{
	public Machikoro.AIData[] Data;
	/// <summary>
	/// Callers must ask GetData for the array type, not a single item.
	/// </summary>
	public override object BaseData {get{ return Data; }}


}
