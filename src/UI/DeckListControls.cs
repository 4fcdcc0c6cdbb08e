/*
 * Slides the deck list between its middle, left and right positions and keeps the deck icons in
 * step with it. Each position or move has two animation variants, one used in deck edit mode and
 * one used outside it. Moving to the sides or off-center clears the icon highlight.
 * UpdateDeckIndex records the current deck and highlights its icon, and SetLocationMid restores
 * that highlight.
 */
using UnityEngine;

namespace UI
{
  public class DeckListControls : EngineInitializeBehaviour
  {
    public Animator SlideAnimation;
    /// <summary>
    /// The icon strip, whose highlight is cleared or set at the current deck as the list moves.
    /// </summary>
    public DeckSelection DeckSeletionIcons;

    /// <summary>
    /// The order of these values is used as an array index, so both hash tables below must list
    /// their animations in exactly this order.
    /// </summary>
    enum AnimationType
    {
      MidIdle,
      LeftIdle,
      RightIdle,
      MoveMidFromLeft,
      MoveMidFromRight,
      MoveLeft,
      MoveRight
    }

    static readonly int[] AnimationNameHashNotDeckEdit = new int[]
    {
      Animator.StringToHash("Base Layer.MidIdle"),
      Animator.StringToHash("Base Layer.LeftIdle"),
      Animator.StringToHash("Base Layer.RightIdle"),
      Animator.StringToHash("Base Layer.MoveMidFromLeft"),
      Animator.StringToHash("Base Layer.MoveMidFromRight"),
      Animator.StringToHash("Base Layer.MoveLeft"),
      Animator.StringToHash("Base Layer.MoveRight")
    };

    static readonly int[] AnimationNameHashDeckEdit = new int[]
    {
      Animator.StringToHash("Base Layer.DeckSelectMidIdle"),
      Animator.StringToHash("Base Layer.DeckSelectLeftIdle"),
      Animator.StringToHash("Base Layer.DeckSelectRightIdle"),
      Animator.StringToHash("Base Layer.DeckSelectMoveMidFromLeft"),
      Animator.StringToHash("Base Layer.DeckSelectMoveMidFromRight"),
      Animator.StringToHash("Base Layer.DeckSelectMoveLeft"),
      Animator.StringToHash("Base Layer.DeckSelectMoveRight")
    };

    protected override void Update()
    {
      base.Update();
    }

    protected override void Initialize()
    {
      base.Initialize();

      if (Engine.SceneBase != null)
      {
        // This registers every button found under this object, not a fixed list of buttons.
        Engine.SceneBase.RegisterButtons(this.gameObject);
      }
    }

    public void SetDeckCount(int count)
    {
      DeckSeletionIcons.SetDeckCount(count);
    }

    public void ResetSelection()
    {
      DeckSeletionIcons.SelectionOut();
    }

    /// <summary>
    /// Last value passed to UpdateDeckIndex. SetLocationMid reselects the icon at this index minus one.
    /// </summary>
    int deckIndex;

    /// <summary>
    /// Picks the hash at the enum's position from one of the two tables. For example, MoveLeft has
    /// value 5 and maps to "DeckSelectMoveLeft" when isForEdit is true.
    /// </summary>
    int GetAnimationHash(AnimationType animationType, bool isForEdit)
    {
      int hash = 0;

      if (isForEdit)
      {
        hash = AnimationNameHashDeckEdit[(int)animationType];
      }
      else
      {
        hash = AnimationNameHashNotDeckEdit[(int)animationType];
      }

      return hash;
    }

    public void SetLocationMid(bool forEdit)
    {
      // SelectionOut resets the strip's remembered index to -1, so this call is not skipped as a
      // repeat after a side move and the highlight comes back.
      DeckSeletionIcons.SetSelectionIndex(deckIndex - 1);
      int hash = GetAnimationHash(AnimationType.MidIdle, forEdit);
      SlideAnimation.Play(hash);
    }

    public void SetLocationLeft(bool forEdit)
    {
      // The highlight is cleared before the list moves to the side, so no icon stays highlighted
      // while the list is off-center.
      DeckSeletionIcons.SelectionOut();
      int hash = GetAnimationHash(AnimationType.LeftIdle, forEdit);
      SlideAnimation.Play(hash);
    }

    public void SetLocationRight(bool forEdit)
    {
      DeckSeletionIcons.SelectionOut();
      int hash = GetAnimationHash(AnimationType.RightIdle, forEdit);
      SlideAnimation.Play(hash);
    }

    /// <summary>
    /// Unlike the other moves, this leaves the icons alone; the highlight returns only through
    /// SetLocationMid or UpdateDeckIndex.
    /// </summary>
    public void MoveMiddleFromLeft(bool forEdit)
    {
      int hash = GetAnimationHash(AnimationType.MoveMidFromLeft, forEdit);
      SlideAnimation.Play(hash);
    }

    public void MoveMiddleFromRight(bool forEdit)
    {
      int hash = GetAnimationHash(AnimationType.MoveMidFromRight, forEdit);
      SlideAnimation.Play(hash);
    }

    public void MoveLeft(bool forEdit)
    {
      DeckSeletionIcons.SelectionOut();
      int hash = GetAnimationHash(AnimationType.MoveLeft, forEdit);
      SlideAnimation.Play(hash);
    }

    public void MoveRight(bool forEdit)
    {
      DeckSeletionIcons.SelectionOut();
      int hash = GetAnimationHash(AnimationType.MoveRight, forEdit);
      SlideAnimation.Play(hash);
    }

    /// <summary>
    /// The stored index is one more than the icon position. For example, UpdateDeckIndex(1)
    /// highlights icon 0.
    /// </summary>
    public void UpdateDeckIndex(int index)
    {
      deckIndex = index;
      index--;

      DeckSeletionIcons.SetSelectionIndex(index);
    }
  }
}
