/*
 * Builds a histogram of dice values for one deck and writes each count to a digit display.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
  public class DeckInCardValues : EngineBehaviour
  {
    public ImageFontValueDigit[] CardValues;

    /// <summary>
    /// Slot i counts value i+1. A card adds to the slots for its minimum and its maximum, but not
    /// to the values in between. For example, a 2–3 card adds to slots 1 and 2, and a 5–5 card adds
    /// to slot 4 only once.
    /// </summary>
    public void SetCardValue(int deckIndex)
    {
      int[] valueCounts = new int[CardValues.Length];

      DeckViewModel deckViewModel = MachikoroClient.ViewModel.GetDeck(deckIndex);

      for (int i = 0; i < deckViewModel.Cards.Count; i++)
      {
        CardViewModel cardViewModel = MachikoroClient.ViewModel.GetCard(deckViewModel.Cards[i].id);

        if (cardViewModel.Battle.DiceValueMin > 0)
        {
          valueCounts[cardViewModel.Battle.DiceValueMin - 1]++;
          if (cardViewModel.Battle.DiceValueMax != cardViewModel.Battle.DiceValueMin)
          {
            // A maximum above 12 is clamped into slot 11, so CardValues needs at least 12 entries.
            if (cardViewModel.Battle.DiceValueMax > 12)
            {
              valueCounts[11]++;
            }
            else
            {
              valueCounts[cardViewModel.Battle.DiceValueMax - 1]++;
            }
          }
        }
        else
        {
          // Cards with no positive minimum go into the last slot.
          valueCounts[valueCounts.Length - 1]++;
        }
      }

      for (int i = 0; i < valueCounts.Length; i++)
      {
        CardValues[i].SetValue(valueCounts[i]);
      }
    }
  }
}
