/*
 * Gives an avatar selection scene the player's current avatar card: FirstAvatarCardId reads it
 * live from the player info, and Setup wraps it in a CardViewModel whose model's card_id and id
 * both carry that value.
 */
using WebApi;
using Machikoro;
using Machikoro.Model;
using UI;

namespace UiScene
{
    public class UiScenePlayerAvatarSelectViewModel : UiSceneViewModel
    {
        public int FirstAvatarCardId
        {
            get
            {
                return MachikoroClient.ViewModel.PlayerInfo.AvatarCardId;
            }
        }

        public CardViewModel FirstSelectCard { get; private set; }

        public void Setup()
        {
            var cardModel = new CardModel()
            {
                card_id = FirstAvatarCardId, 
                id = (ulong)FirstAvatarCardId
            };
            FirstSelectCard = new CardViewModel(cardModel); 
        }
    }
}
