/*
 * A serializable talk step holding a label, a TalkCommand, int, float and string options, a
 * message and a time.
 */
using System;

namespace Machikoro
{
    /// <summary>
    /// 会話データ
    /// </summary>
    [Serializable]
    public class TalkData
    {
        public string Label;
        public TalkCommand Command;
        public int[] Option;
        public float[] OptionFloat;
        public string OptionStr;
        public string Message;
        public float Time;
    }
}
