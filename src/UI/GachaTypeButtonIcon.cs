/*
 * Stores the gacha id given to SetParentGachaId and returns it from GetGachaId; the id is 0 until
 * it is set.
 */
using UnityEngine;

namespace UI
{
    public class GachaTypeButtonIcon : MonoBehaviour
    {
        int ParentGachaId;       // 所属するガチャid

        public void SetParentGachaId(int gachaId)
        {
            this.ParentGachaId = gachaId;
        }

        public int GetGachaId()
        {
            return ParentGachaId;
        }
    }
}
