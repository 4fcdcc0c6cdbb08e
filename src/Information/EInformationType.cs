/*
 * Four information categories, numbered 0 to 3 in declaration order.
 */
using EasyLocalization;
using LitJson;

namespace Information
{
	/// <summary>
	/// タイトル判定用
	/// </summary>
	public enum EInformationType
	{
		Operation ,
		Event ,
		Apology ,
		Emergency ,
	};
}
