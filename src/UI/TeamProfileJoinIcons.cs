/*
 * Shows at most one of four join-status icons for a team. The icon is picked either directly from
 * a Kind or from a team view model.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class TeamProfileJoinIcons : EngineBehaviour
    {
        /// <summary>
        /// None has no icon of its own; SetIcon with None only hides all four.
        /// </summary>
        public enum Kind
        {
            None,
            CanJoin,
            NoJoin,
            Invited,
            MemberMax,
        }

        [SerializeField]
        private GameObject IconCanJoinObj;
        [SerializeField]
        private GameObject IconMemberMaxObj;
        [SerializeField]
        private GameObject IconNoJoinObj;
        [SerializeField]
        private GameObject IconInvitedObj;

        void Awake()
        {
            // Starts with every icon hidden so nothing shows before the first SetIcon call.
            Reset();
        }

        public void SetIcon(Kind state)
        {
            // Clearing first keeps a single icon visible when the state changes, for example from
            // CanJoin to MemberMax.
            Reset();
            switch (state) {
                case Kind.CanJoin:
                    IconCanJoinObj.SetActive(true);
                    break;
                case Kind.NoJoin:
                    IconNoJoinObj.SetActive(true);
                    break;
                case Kind.Invited:
                    IconInvitedObj.SetActive(true);
                    break;
                case Kind.MemberMax:
                    IconMemberMaxObj.SetActive(true);
                    break;
            }
        }

        public void SetIcon(TeamViewModel model)
        {
            // Checks run in priority order: an Accepted status beats everything, then a team that
            // is not recruiting, then a full one. For example, a recruiting, full team whose
            // status is Accepted shows Invited, not MemberMax.
            var state = Kind.None;
            if (model.MyMemberStatus == TeamMemberStatus.Accepted)
            {
                state = Kind.Invited;
            }
            else if (!model.IsRecruiting)
            {
                state = Kind.NoJoin;
            }
            else if (model.IsFullMember)
            {
                state = Kind.MemberMax;
            }
            else
            {
                state = Kind.CanJoin;
            }
            SetIcon(state);
        }

        public void SetIcon(TeamListItemViewModel model)
        {
            // Same rules and order as the TeamViewModel overload, applied to
            // TeamListItemViewModel.
            var state = Kind.None;
            if (model.MyMemberStatus == TeamMemberStatus.Accepted)
            {
                state = Kind.Invited;
            }
            else if (!model.IsRecruiting)
            {
                state = Kind.NoJoin;
            }
            else if (model.IsFullMember)
            {
                state = Kind.MemberMax;
            }
            else
            {
                state = Kind.CanJoin;
            }
            SetIcon(state);
        }

        public void Reset()
        {
            // All four icon fields must be assigned in the Inspector, since each is used without a
            // null check.
            IconCanJoinObj.SetActive(false);
            IconMemberMaxObj.SetActive(false);
            IconNoJoinObj.SetActive(false);
            IconInvitedObj.SetActive(false);
        }
    }
}
