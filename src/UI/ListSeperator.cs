/*
 * Separator row in a list. SetText writes the same string to both labels, and SetActive and
 * IsActvie wrap the object's own active flag. SetMaterial picks a material from the shared
 * ImageFontValueMaterials table by enum value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ListSeperator : EngineBehaviour
    {

		public Text TextLable;
		public Text TextIconLable;

		public Image ImageBG;

		public Vector3 BasePosition;

		public void SetText(string text)
        {
			TextLable.text = text;
			TextIconLable.text = text;
		}

		public void SetActive( bool set )
        {
			gameObject.SetActive(set);
		}

		public bool IsActvie()
        {
			return gameObject.activeSelf;
		}

		public void SetMaterial(EFontValueColor matType)
		{
			var mat = EngineSingleton<ImageFontValueMaterials>.Instance.Materials[(int)matType];
			// A null entry leaves the current materials. Otherwise the background and TextLable
			// get it, but TextIconLable does not.
			if (mat != null)
			{
				ImageBG.material = mat;
				TextLable.material = mat;
			}
		}
	}
}
