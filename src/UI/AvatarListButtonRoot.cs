/*
 * Wrapper on a pooled list row that passes avatar data through to its AvatarListButton.
 * ButtonScript must be assigned before SetAvatorInfo is called.
 */
using UnityEngine;

namespace UI
{
    public class AvatarListButtonRoot : EngineBehaviour
    {
        /// <summary>
        /// ボタン
        /// </summary>
        public GameObject ButtonRoot;

        /// <summary>
        /// ボタン
        /// </summary>
        public AvatarListButton ButtonScript;    //アバター名、イメージ情報


        private RectTransform trans;
        void Update()
        {
        }
        public void SetAvatorInfo(int index, int cardId, int imageId)
        {
            ButtonScript.SetAvatorInfo(index, cardId, imageId);
        }
    }
}
