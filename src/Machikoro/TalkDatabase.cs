/*
 * Keeps talk entries in a list in registration order and returns them by position, or null when
 * the index is out of range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Machikoro
{
public class TalkDatabase
{
    private List<TalkData> talkDataList = new List<TalkData>();
    public TalkDatabase()
    {
    }

    /// <summary>
    /// トークデータ数.
    /// </summary>
    public int DataCount { get { return (this.talkDataList == null) ? 0 : this.talkDataList.Count; } }

    /// <summary>
    /// トークデータ情報の取得
    /// </summary>
    public TalkData GetData(int index)
    {
        // Negative or too-large indexes return null instead of throwing.
        if(talkDataList == null || index < 0 || index >= talkDataList.Count)
        {
            return null;
        }
        else
        {
            return talkDataList[index];
        }
    }

    /// <summary>
    /// トークデータ情報のセットアップ
    /// </summary>
    public bool RegisterData(TalkData[] list)
    {
        // Each registration replaces the whole list. A null array leaves it empty, and DataCount
        // becomes 0.
        talkDataList.Clear();
        if (list != null)
        {
            for (int i = 0; i < list.Length; i++)
            {
                // Entries keep their array order, so GetData(i) returns list[i].
                talkDataList.Add(list[i]);
            }
        }
        return true;
    }
}
}
