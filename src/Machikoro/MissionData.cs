/*
 * Serializable mission definitions: required level, cleared count and prerequisite missions, an
 * active time window, rewards, a shortcut target and display text, plus progress and completion
 * fields.
 */
using System;
using Machikoro.Model;

namespace Machikoro {

	[Serializable]
	public class MissionRequiredData {
		public int level;
		public int cleared_mission_num;
		public int[] missions;
		public int[] unlock_missions;
	}

	[Serializable]
	public class MissionData {
		public int id;
		public bool passport_only;
		public int client_npc_Id;
		public int clear_npc_Id;
		public string type;
		public int[] options;
		public MissionRequiredData required;
		public long start_at;
		public long end_at;
		public ItemModel[] rewards;
		public string shortcut_type;
		public int shortcut_param;
		public string title;
		public string content;
		public string cleared_content;
		public string condition;
		public MissionGroup group;

		public string progress;
		public bool iscompleted;
	}
}
