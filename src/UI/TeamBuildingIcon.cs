/*
 * Shows one team building card: an icon created once in Awake under BuildingIconRoot, the card
 * name, and either the card's battle help text or a not-constructed marker depending on its level.
 */
using UnityEngine;
using UI;
using Machikoro;


namespace UI
{
    public class TeamBuildingIcon : EngineBehaviour
    {
        public GameObject BuildingIconRoot;
        public GameObject BuildingIconPrefab;
        private BuildingIconBase BuildingIcon;

        public UnityEngine.UI.Text Name;


        public GameObject DetailRoot;
        public UnityEngine.UI.Text Detail;
        public GameObject NotConstructed;
        


        public TeamCardViewModel Card { get; private set; }

        private void Awake()
        {
            // Setup uses the icon created here, so it must run after Awake.
            GameObject obj = InstantiatePrefab(BuildingIconPrefab, BuildingIconRoot, false);
            BuildingIcon = obj.GetComponentInChildren<BuildingIconBase>(true);
        }

        public void Setup(TeamCardViewModel card)
        {
            Card = card;

            CardListItem cardItem = new CardListItem(card.ReferenceCard);

            BuildingIcon.SetCardListItem(cardItem);
            BuildingIcon.SetVisible(true);
            Name.text = card.ReferenceCard.Name;

            //結成したら
            DetailRoot.SetActive(card.Level > 0);
            // Exactly one of the two roots is active: a level above 0 shows the details, and 0 or
            // below shows the not-constructed marker. The detail text is written in both cases.
            NotConstructed.SetActive(card.Level <= 0);
            Detail.text = card.ReferenceCard.BattleHelp;
        }

        public void SetVisible(bool set)
        {
            gameObject.SetActive(set);
        }
    }
}
