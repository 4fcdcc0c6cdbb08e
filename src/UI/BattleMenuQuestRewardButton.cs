/*
 * Holds a per-instance button index in a public serialized field.
 */
using UnityEngine;
using Machikoro;
using UiScene;

namespace UI
{
	public class BattleMenuQuestRewardButton : EngineBehaviour
	{
		public int ButtonIndex = 0;
	}
}
