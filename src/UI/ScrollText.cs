/*
 * Scrolls a Text leftward without end. Start caches the RectTransform and Text on the same object,
 * along with the starting left offset and size. Each Update moves the left edge by ScrollSpeed
 * times Engine.GameDeltaTime. Once the scroll passes the text's preferred width plus the starting
 * width delta, it jumps back to the start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 町の名前を横スクロールさせるやつ
    /// </summary>
    public class ScrollText : EngineBehaviour
    {
        /// <summary>
        /// 移動するRect
        /// </summary>
        private RectTransform rectTransform;
        /// <summary>
        /// 文字列
        /// </summary>
        private Text textComponent;
        /// <summary>
        /// 初期座標
        /// </summary>
        private Vector2 initialOffset;
        /// <summary>
        /// 初期サイズ
        /// </summary>
        private Vector2 initialSizeDelta;
        /// <summary>
        /// スクロール速度
        /// </summary>
        private float ScrollSpeed = 96.0f;
        /// <summary>
        /// スクロール座標
        /// </summary>
        private float scrollPos;
        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            textComponent = GetComponent<Text>();
            // 初期値の取得
            initialOffset = rectTransform.offsetMin;
            initialSizeDelta = rectTransform.sizeDelta;
        }

        private void Update()
        {
            // サイズが変わったらいけないので本来は毎回取りたくないのですが
            float stringAreaWidth = textComponent.preferredWidth + initialSizeDelta.x;
            scrollPos += ScrollSpeed * Engine.GameDeltaTime;

            if (scrollPos > stringAreaWidth)
            {
                scrollPos = 0.0f;
            }
            // Only offsetMin moves, so the left edge shifts left by scrollPos while the right edge
            // stays where it is.
            rectTransform.offsetMin = this.initialOffset + new Vector2(-scrollPos, 0);
        }

        public void SetText(string text)
        {
            // Resets the scroll so that the new text starts from its initial position.
            scrollPos = 0.0f;
            textComponent.text = text;
        }
    }

}
