/*
 * Draws an integer with one sprite image per digit, centred in a row of five child images named
 * Coin1, Coin10, Coin100 and so on. Awake stores the object itself as menuRoot. Setup must then be
 * called with the digit sprites so it can cache the five Image children, and only after that can
 * SetNumber and SetColor work on them. SetNumber gives each shown slot one decimal digit, lowest
 * digit first, and picks the sprite whose name contains the matching "ui_cmn_num_2_" suffix.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

public class NumberUI : EngineBehaviour
{
     GameObject menuRoot = null;

    private Color textColor = Color.white;

    private int textNumber;

     Image[] imageList;
     Sprite[] numberFontSprites;
	

    /// <summary>
    /// Builds the image cache only once; later calls just swap the sprite array. A child that
    /// FindChild cannot find leaves a null slot. Awake must already have set menuRoot. Always
    /// returns true.
    /// </summary>
    public bool Setup(Sprite[] data)
    {
        numberFontSprites = data;

        if (imageList == null)
        {
            imageList = new Image[5];

            for (int i = 0; i < 5; ++i)
            {
                // Slot i looks for a child named "Coin1" followed by i zeros, so slot 0 is Coin1
                // and slot 4 is Coin10000.
                string prefix = "Coin1";

                for (int k = 0; k < i; ++k )
                {
                    prefix += "0";
                }

                Transform trans = menuRoot.transform.FindChild(prefix);
                if (trans != null)
                {
                    Image image = trans.GetComponent<Image>();
                    imageList[i] = image;
                }
            }
        }

		return true;
    }
	
	public void SetNumber( int number )
	{
        textNumber = number;

        if (menuRoot == null)
        {
            return;
        }

        var imageNum = imageList.Length;
        var textNum = number.ToString().Length;


        if ( number == 0 )
        {
            textNum = 1;
        }

        // Centres the digits. With five images and the number 42 (two digits), the first digit
        // slot is (5-2)/2 = 1, so slots 1 and 2 show digits and slots 0, 3 and 4 are hidden.
        var startImageIndex = (imageNum - textNum)/2;
        var textIndex = 0;

        for (var i = 0; i < imageNum; ++i)
        {
            var prefix = "Coin1";

            for (var k = 0; k < i; ++k)
            {
                prefix += "0";
            }

            var image = GetImageData(prefix);

            if (image == null)
            {
                continue;
            }


            // Hides slots that come before the start index or after the last digit, so each slot
            // that passes this check has a digit to show.
            if (i < startImageIndex || textIndex >= textNum )
            {
                image.gameObject.SetActive(false);
                continue;
            }
            else
            {
                image.gameObject.SetActive(true);
            }

            var name = "ui_cmn_num_2_";

            if (textIndex < textNum && textNum > 0 )
            {
                // Divides by 10^textIndex and keeps the last digit. For 42, textIndex 0 gives 42 %
                // 10 = 2 and textIndex 1 gives 42 / 10 = 4, so the lower slot index holds the ones
                // digit.
                var currNum = 1;

                for (var k = 0; k < textIndex; ++k)
                {
                    currNum *= 10;
                }

                var textFragment = number/currNum;

                if (textFragment >= 10)
                {
                    textFragment = textFragment%10;
                }

                name += textFragment.ToString();
            }
            else
            {
                if (number >= 0)
                {
                    name += "10";
                }
                else
                {
                    name += "11";
                }
            }

            textIndex++;

            image.sprite = GetSprite(name);
        }
	}

    /// <summary>
    /// Tints every cached digit image with the same color, whether or not it is currently shown.
    /// </summary>
    public void SetColor(Color color)
    {
        textColor = color;
        if (menuRoot == null)
        {
            return;
        }

        var imageNum = imageList.Length;

        for (var i = 0; i < imageNum; ++i)
        {
            var prefix = "Coin1";

            for (var k = 0; k < i; ++k)
            {
                prefix += "0";
            }

            var image = GetImageData(prefix);

            if (image == null)
            {
                continue;
            }

            image.color = color;
        }
    }
	
	void Awake ()
    {
        menuRoot = transform.gameObject;
	}

    public void SetVisible(bool visible)
    {
        if ( menuRoot == null )
            return;

        menuRoot.SetActive(visible);
    }

    /// <summary>
    /// Matches by substring in cache order. "Coin1" also occurs in "Coin10", so the result depends
    /// on imageList holding Coin1 at index 0.
    /// </summary>
    private Image GetImageData( string objName )
    {
        if ( imageList == null )
            return null;

        for( int i = 0; i < imageList.Length; i++ )
        {
            if ( imageList[i].gameObject.name.Contains( objName ) )
            {
                return imageList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first sprite whose name contains spriteName, or null. A name ending in 1 also
    /// matches names that extend it, such as one ending in 10, so array order decides between them.
    /// </summary>
    private Sprite GetSprite(string spriteName)
    {
        if (numberFontSprites == null)
            return null;

        for (int i = 0; i < numberFontSprites.Length; i++)
        {
            if ( numberFontSprites[i].name.Contains(spriteName) )
            {
                return numberFontSprites[i];
            }
        }

        return null;
    }
}
