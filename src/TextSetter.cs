/*
 * Fills a UI Text from a ResourceManager text table once that table can be read. ReqSetText starts
 * a coroutine that checks CanCreateData every frame and, once it passes, looks TextLable up in the
 * table chosen by TextTableID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TextSetter : EngineBehaviour
{

	//============================================================
	// Static & Const


	//============================================================
	// Serialize fields
	public ResourceManager.ETextTable TextTableID;

	public string TextLable;

	public ResourceManager.ETextLanguage TextLanguage;

	//============================================================
	// Variables

	private Text text = null;


	//============================================================
	// EngineBehaviour
	private void ReqSetText()
	{
		StartCoroutine(SetTextWhenReady());
	}

	private IEnumerator SetTextWhenReady()
	{
		// このスクリプト自身のAwakeメソッドが呼ばれる前に
		// データベーステーブルオブジェクトの作成が行われてしまうと
		// データの初期化が行われないため
		// Awakeが呼ばれる“前に”作成できるのはBuiltInのみとしている
		while (false == CanCreateData() )
		{
			yield return null;
		}


		string setText = ResourceManager.GetTextTable(TextTableID).GetText(TextLable);
		// A null or empty lookup result leaves the label's existing text in place.
		if(setText!= null && setText!="" ){
			text.text = setText;

		}
	}

	private bool CanCreateData() {
		// データがないと初期化できないので戻す
		if (TextTableID == ResourceManager.ETextTable.BuiltIn) {
			return true;
		}
		
		if (false == ResourceManager.IsMasterDataReady ) {
			return false;
		}

		return true;
	}

}
