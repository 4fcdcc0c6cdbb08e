/*
 * Base for data assets; GetData<T> returns BaseData as T, or null on mismatch.
 */
using UnityEngine;

public class SOBase : ScriptableObject
{

	virtual public object BaseData {get{ return null; }}

	public T GetData<T>() where T : class
	{
		return BaseData as T;
	}

}
