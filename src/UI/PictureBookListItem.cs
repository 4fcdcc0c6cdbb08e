/*
 * Wraps one pooled cell of the picture-book list. Awake instantiates the building icon prefab as a
 * child and keeps its BuildingListButtonRoot and ButtonBase. The other methods forward content,
 * selection, labels and enable state to that icon. The owning list moves and toggles the cell
 * through SetTransform and SetButtonActive, and switches between SetCardItem and SetMaskedItem,
 * which also flip maskImage.
 */
using UnityEngine;
using UnityEngine.Events;

using Machikoro;
using UI;

namespace UI {
// 本の中の建物リストアイテムができる
public class PictureBookListItem : EngineBehaviour {
	public GameObject buildingIconPrefab;
	public GameObject maskImage;            // なんこ目かわからない場合のマスク

	// BUILDING ICON
	BuildingListButtonRoot buildingButton;

	// Base component and transform
	RectTransform trans;
	ButtonBase buttonBase;

	void Awake () {
		// With no prefab there is no icon, and the forwarding methods below then do nothing or
		// return -1, null or false.
		if (buildingIconPrefab == null) { return; }

		GameObject iconItem = InstantiatePrefab(buildingIconPrefab, gameObject, true);
		if( iconItem != null ) {
			buildingButton = iconItem.GetComponent<BuildingListButtonRoot>();
			buttonBase = iconItem.GetComponentInChildren<ButtonBase>();
			if( buttonBase != null )
				buttonBase.ButtonType = EButtonType.Button_Type_Normal;
			// The new icon's badge starts hidden.
			buildingButton.ShowNewIcon( false );
		}
	}

	public void SetMaskedItem()
	{
		if( buildingButton != null ) {
			buildingButton.gameObject.SetActive( false );
		}
		maskImage.SetActive(true);
	}

	public void SetCardItem(Machikoro.CardListItem item)
	{
		if( buildingButton != null ) {
			buildingButton.gameObject.SetActive( true );
			buildingButton.SetCardListItem( item );
		}
		maskImage.SetActive(false);
	}

	public void SetVisibleInfomation(ECardViewInfo type)
	{
        if (buildingButton != null)
        {
            buildingButton.SetVisibleInfomation(type);
        }
    }

	public int GetBuildingID()
	{
		if( buildingButton == null ) {
			return -1;
		}
        return buildingButton.GetBuildingID();
    }

    public CardViewModel GetCardData()
    {
        if (buildingButton == null)
        {
            return null;
        }
        return buildingButton.GetCard();
    }

    public void SetButtonCallbackParent(EngineBehaviour parent) {
		if( buildingButton == null ) {
			return;
		}
        buildingButton.SetButtonCallbackParent(parent);
    }

    public void SetCardButtonActive(bool set)
	{
        if (buildingButton == null)
        {
            return;
        }
        buildingButton.SetButtonActive(set);
	}

	/// <summary>
	/// Toggles the whole cell, which the list treats as free in its pool while inactive;
	/// SetCardButtonActive only toggles the icon's button.
	/// </summary>
	public void SetButtonActive(bool set)
	{
		gameObject.SetActive(set);
	}

	// SET TRANSFORM
	public void SetTransform(Vector3 set)
	{
		// The RectTransform is looked up once, on first use.
		if (trans == null) {	trans = GetComponent<RectTransform>(); }
		trans.localPosition = set;
	}

	// CHECK FUNCTIONS
	public bool IsButtonActive()
	{
		// Uses the cell's own active flag, not whether its parents are active.
		return (gameObject.activeSelf);
	}

	public void EnableButton(bool set) {
		if( buildingButton == null ) {
			return;
		}
		buildingButton.EnableButton( set );
	}

	public bool IsButtonEnabled() {
		if( buildingButton == null ) {
			return false;
		}
		return buildingButton.IsButtonEnabled();
	}

	public bool IsSelected()
	{
        if (buildingButton != null)
        {
            return buildingButton.IsSelected();
        }
        return false;
	}

    public void SetSelected(bool set, bool isViewSelectLabel)
    {
        if (buildingButton != null)
        {
            buildingButton.SetSelected(set,false,false);
        }
    }

    public void SetSelectLabel(bool set)
    {
        if (buildingButton != null)
        {
            buildingButton.ShowSelectLabel(set);
        }
    }

    public void SetUsingLabel(bool set)
    {
        if (buildingButton != null)
        {
            buildingButton.ShowUsingLabel(set);
        }
    }
}
}
