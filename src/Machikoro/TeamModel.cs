/*
 * Team member status helpers, team style text, and serializable team card and emblem data. The
 * permission checks reuse HasSubLeaderPrivilege, except member management, which is Leader only.
 * FromApiStatus and ToApiStatus convert between statuses and API strings, but they are not
 * inverses. Requesting and Accepted can be parsed yet ToApiStatus returns null for them.
 * "nothing", "kicked" and "leaved" are produced yet parse back to None. TeamCard picks a level
 * entry either by experience or by level number.
 */
using Machikoro;
using System;

namespace Machikoro
{
    /// <summary>
    /// チームのメンバーの状態に対する拡張メソッド
    /// TeamMemberStatusとStringの相互変換が主な関数
    /// </summary>
    public static class TeamMemberStatusExtension
    {
        //サブリーダー以上の権限を持つステータスか
        public static bool HasSubLeaderPrivilege(this TeamMemberStatus status)
        {
            switch (status)
            {
                case TeamMemberStatus.SubLeader:
                case TeamMemberStatus.Leader:
                    return true;
                default:
                    return false;
            }
        }

        //チャットの管理可？
        public static bool ManageChat(this TeamMemberStatus status)
        {
            // Same rule as HasSubLeaderPrivilege: SubLeader or Leader.
            return HasSubLeaderPrivilege(status);
        }

        //チーム管理の可否
        public static bool CanManageTeam(this TeamMemberStatus status)
        {
            return HasSubLeaderPrivilege(status);
        }

        //チームメンバー管理の可否
        public static bool CanManageTeamMember(this TeamMemberStatus status)
        {
            // Leader only, so a sub leader can manage chat and the team but not its members.
            return (status == TeamMemberStatus.Leader);
        }

        //チームに参加中かどうか
        public static bool IsJoinedStatus(this TeamMemberStatus status)
        {
            // Requesting and Accepted do not count as joined; only Member, SubLeader and Leader
            // do.
            switch (status)
            {
                case TeamMemberStatus.Member:
                case TeamMemberStatus.SubLeader:
                case TeamMemberStatus.Leader:
                    return true;
                default:
                    return false;
            }
        }

        public static TeamMemberStatus FromApiStatus(this string status)
        {
            // Unknown strings and null map to None.
            switch (status)
            {
                case "leader":
                    return TeamMemberStatus.Leader;
                case "sub_leader":
                    return TeamMemberStatus.SubLeader;
                case "member":
                    return TeamMemberStatus.Member;
                case "requesting":
                    return TeamMemberStatus.Requesting;
                case "accepted":
                    return TeamMemberStatus.Accepted;
                default:
                    return TeamMemberStatus.None;
            }
        }

        /// <summary>
        /// Kicked gives "kicked", but FromApiStatus turns that back into None. Requesting, Accepted
        /// and any unlisted status return null.
        /// </summary>
        public static string ToApiStatus(this TeamMemberStatus status)
        {
            switch (status)
            {
                case TeamMemberStatus.None:
                    return "nothing";
                case TeamMemberStatus.Kicked:
                    return "kicked";
                case TeamMemberStatus.Leaved:
                    return "leaved";
                case TeamMemberStatus.Member:
                    return "member";
                case TeamMemberStatus.SubLeader:
                    return "sub_leader";
                case TeamMemberStatus.Leader:
                    return "leader";
                default:
                    return null;
            }
        }
    }

    //チームスタイルに対する拡張メソッド
    public static class TeamStyleExtention
    {
        public static string GetText(this TeamStyle style)
        {
            // Reads the built-in text table, not the CommonTextTable used by the quest helpers.
            var tt = ResourceManager.BuiltInTextTable;
            switch (style)
            {
                case TeamStyle.easy:
                    return tt.GetText("TeamTypeRelax");
                case TeamStyle.normal:
                    return tt.GetText("TeamTypeTrying");
                case TeamStyle.hard:
                    return tt.GetText("TeamTypeSerious");
                case TeamStyle.super_hard:
                    return tt.GetText("TeamTypeLifeOrDeath");
                default:
                    return string.Empty;
            }
        }
    }

    [Serializable]
    public class TeamCard
    {
        public string Name;
        public int Id;
        public TeamCardLevelParam[] LevelParams;
        public TeamCardLevelParam GetLevel(int exp)
        {
            // Scans from the last entry down and returns the first whose Exp is at or below exp,
            // so LevelParams must be sorted ascending by Exp. For thresholds [0, 100, 300] and exp
            // 150, index 1 is returned. An exp below the first threshold gives null.
            for (int i = LevelParams.Length - 1; i >= 0; --i)
            {
                if (exp >= LevelParams[i].Exp)
                {
                    return LevelParams[i];
                }
            }
            return null;
        }

        public TeamCardLevelParam GetLevelIndex(int level)
        {
            // Returns the first entry whose Level equals level, searching from index 0; null when
            // no entry matches.
            for (int i = 0; i < LevelParams.Length; ++i)
            {
                if (LevelParams[i].Level == level)
                {
                    return LevelParams[i];
                }
            }
            return null;
        }
    }

    [Serializable]
    public class TeamCardLevelParam
    {
        public int Level;
        public int Exp;
        public int CardDataId;
    }

    [Serializable]
    public class TeamEmblemDataBase
    {
        public int Id;  // int id
        public string Id2;	// string id
        public int SortKey;
        public string AssetsName;
    }

    [Serializable]
    public class TeamEmblemData
    {
        public int Id;  // Symbol Id
        public int IconId;	// Emblem iconId
        public int BgId;  // bg => background icon
        public int FrameId;  // frame => frame icon
    }
}
