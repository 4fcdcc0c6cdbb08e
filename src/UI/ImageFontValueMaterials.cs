/*
 * Singleton holding the materials that ImageFontValueDigit.SetColor indexes by EFontValueColor
 * value.
 */
using UnityEngine;

using Machikoro;

namespace UI
{
    public class ImageFontValueMaterials : EngineSingleton<ImageFontValueMaterials>
    {
        public Material[] Materials;
    }
}
