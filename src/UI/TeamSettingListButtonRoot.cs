/*
 * Fills one option row from OptionData and switches it between a yes/no layout and a slider-bar
 * layout. Awake caches the Text, OptionListButton and OptionListBar components found under the
 * row. SetInfo and the selection methods work only on these cached arrays, so they must run after
 * Awake. Only the Camera item uses the yes/no layout; every other item id gets the bar layout.
 * SetSelectButton marks the given cached button selected and every other one unselected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Machikoro;

// オプション内のイベントを受けるためのクラス

namespace UI
{
	public class TeamSettingListButtonRoot : EngineBehaviour
	{
		[SerializeField]
		GameObject TypeYesNo;
		[SerializeField]
		GameObject TypeBar;

		OptionListButton[] ButtonScript;
		OptionListBar[] BarScript;

		Text[] textList = null;

		EOptionItem OptionItemId;

		bool isModeBar = false;

		private void Awake()
		{
			// Only components active when Awake runs are collected, and later lookups never search
			// the hierarchy again.
			textList = gameObject.GetComponentsInChildren<Text>();
			ButtonScript = gameObject.GetComponentsInChildren<OptionListButton>();
			BarScript = gameObject.GetComponentsInChildren<OptionListBar>();
		}

		// Update is called once per frame
		void Update()
		{}

		public void SetInfo( ref OptionData data )
		{
			this.OptionItemId = data.UniqueId;
			isModeBar = ( OptionItemId != EOptionItem.Camera );

			var textNameMode = string.Empty;
			if( isModeBar )
			{
				textNameMode = "TitleText_Bar";
			}
			else
			{
				textNameMode = "TitleText_YN";
			}
			// タイトル名をせってい
			Text titleText = GetTextData( textNameMode );
			if( titleText != null )
			{
				titleText.text = data.Title;
			}

			if( isModeBar )
			{
				textNameMode = "InfoText_Bar";
			}
			else
			{
				textNameMode = "InfoText_YN";
			}
			// 説明文をせってい
			Text helpText = GetTextData( textNameMode );
			if( helpText != null )
			{
				// In bar mode the help text is hidden; in yes/no mode it is shown and set from
				// data.Help.
				if( isModeBar )
				{
					helpText.gameObject.SetActive( false );
				}
				else
				{
					helpText.gameObject.SetActive( true );
					helpText.text = data.Help;
				}
			}

			// Every cached button gets the item id, whichever layout is active.
			for( int i=0; i<ButtonScript.Length; ++i )
			{
				// ボタンに要素IDをわたして動いたら送信できる用にする
				ButtonScript[i].SetListId( OptionItemId );
			}

			// The two layout objects are toggled as a pair, so exactly one of them is active after
			// SetInfo.
			if( isModeBar )
			{
				TypeYesNo.SetActive( false );
				TypeBar.SetActive( true );
				// バーのほうは生成とはいえづ、ここで値をいれる
				BarScript[0].SetBar( 0.25f );
			}
			else
			{
				TypeYesNo.SetActive( true );
				TypeBar.SetActive( false );
			}
		}

		public void SetSelectButton( OptionListButton button )
		{
			for( int i=0; i<ButtonScript.Length; ++i )
			{
				ButtonScript[i].SetSelected( (ButtonScript[i] == button) );
			}
		}
		/// <summary>
		/// The index goes straight into the cached button array, so it must be within that array's
		/// length.
		/// </summary>
		public void SetSelectButton( int index )
		{
			SetSelectButton(ButtonScript[index]);
		}
		public EOptionItem GetOptionItemId()
		{
			return OptionItemId;
		}

		public OptionListBar GetBarScript(int index)
		{
			if (BarScript == null) return null;
			// Only a missing cache returns null; the index is not range-checked.
			return BarScript[index];
		}

		private Text GetTextData(string objName)
		{
			if( textList == null )	return null;

			for( int i=0; i<textList.Length; ++i )
			{
				// This is a substring match in cached order, so "TitleText_Bar" also matches a
				// name such as "TitleText_Bar2".
				if( textList[i].gameObject.name.Contains( objName ) )	return textList[i];
			}
			return null;
		}

	}
}
