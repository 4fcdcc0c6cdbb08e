/*
 * Holds team cards and emblem parts in lists, and finds them by a linear scan for the first
 * matching Id. SetupEmblem stores the icon, background and frame lists, then builds every valid
 * combination of the three into EmblemMap. Each emblem's Id is its position in that list. The
 * lists are null until their setup runs, so the lookups throw before then.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Model;

namespace Machikoro
{
public class TeamDatabase
{
    public TeamDatabase()
    {
    }

    /// <summary>
    /// チームカードデータメンバ
    /// </summary>
    public List<TeamCard> CardMap { get; private set; }
    /// <summary>
    /// チームエンブレムデータメンバ
    /// </summary>
    public List<TeamEmblemData> EmblemMap { get; private set; }
    /// <summary>
    /// チームエンブレムアイコン情報
    /// </summary>
    public List<TeamEmblemDataBase> EmblemIconMap { get; private set; }
    /// <summary>
    /// チームエンブレム背景情報
    /// </summary>
    public List<TeamEmblemDataBase> EmblemBgMap { get; private set; }
    /// <summary>
    /// チームエンブレムフレーム情報
    /// </summary>
    public List<TeamEmblemDataBase> EmblemFrameMap { get; private set; }

    /// <summary>
    /// チームカード情報の取得
    /// </summary>
    public TeamCard GetCardData(int id)
    {
        // The scan returns the first card whose Id matches, so with repeated ids later cards are
        // never found.
        for(int i = 0;i<CardMap.Count;i++)
        {
            if(CardMap[i].Id == id)
            {
                return CardMap[i];
            }
        }
        return null;
    }

    /// <summary>
    /// カードマップに入っているカード数を取得
    /// </summary>
    public int GetCardCount()
    {
        return CardMap.Count;
    }

    /// <summary>
    /// チームエンブレムデータの取得
    /// </summary>
    public TeamEmblemData GetEmblemData(int id)
    {
        for(int i = 0;i<EmblemMap.Count;i++)
        {
            if(EmblemMap[i].Id == id)
            {
                return EmblemMap[i];
            }
        }
        return null;
    }
    /// <summary>
    /// エンブレムアイコンデータの取得
    /// </summary>
    public TeamEmblemDataBase GetEmblemIconData(int id)
    {
        for (int i = 0;i<EmblemIconMap.Count;i++)
        {
            if(EmblemIconMap[i].Id == id)
            {
                return EmblemIconMap[i];
            }
        }
        return null;
    }
    /// <summary>
    /// エンブレム背景データの取得
    /// </summary>
    public TeamEmblemDataBase GetEmblemBgData(int id)
    {
        for (int i = 0;i<EmblemBgMap.Count;i++)
        {
            if(EmblemBgMap[i].Id == id)
            {
                return EmblemBgMap[i];
            }
        }
        return null;
    }
    /// <summary>
    /// エンブレムフレームデータの取得
    /// </summary>
    public TeamEmblemDataBase GetEmblemFrameData(int id)
    {
        for(int i = 0;i<EmblemFrameMap.Count;i++)
        {
            if(EmblemFrameMap[i].Id == id)
            {
                return EmblemFrameMap[i];
            }
        }
        return null;
    }

    /// <summary>
    /// チームカード情報のセットアップ
    /// </summary>
    public bool Setup(TeamCard[] list)
    {
        // Setup always starts a new list, dropping cards from earlier calls.
        this.CardMap = new List<TeamCard>();

        for (var i = 0; i < list.Length; i++)
        {
            var data = list[i];
            this.CardMap.Add(data);
        }

        return true;
    }

    /// <summary>
    /// チームエンブレムデータのセットアップ
    /// </summary>
    public bool SetupEmblem(TeamEmblemDataBase[] iconList, TeamEmblemDataBase[] bgList, TeamEmblemDataBase[] frameList)
    {
        // リストを作っておく
        if (EmblemMap == null)
        {
            // The lists are created only once, then cleared on each call, so existing references
            // to them see the new contents.
            EmblemMap = new List<TeamEmblemData>();
        }
        if (EmblemIconMap == null)
        {
            EmblemIconMap = new List<TeamEmblemDataBase>();
        }
        if (EmblemBgMap == null)
        {
            EmblemBgMap = new List<TeamEmblemDataBase>();
        }
        if (EmblemFrameMap == null)
        {
            EmblemFrameMap = new List<TeamEmblemDataBase>();
        }
        // 前回の情報をクリア
        EmblemMap.Clear();
        EmblemIconMap.Clear();
        EmblemBgMap.Clear();
        EmblemFrameMap.Clear();

        // アイコン登録
        SetupEmblemBaseData(EmblemIconMap, iconList);
        // 背景登録
        SetupEmblemBaseData(EmblemBgMap, bgList);
        // フレーム登録
        SetupEmblemBaseData(EmblemFrameMap, frameList);

        // エンブレムデータを作成する
        for (int iconCnt = 0; iconCnt < EmblemIconMap.Count; iconCnt++)
        {
            for (int bgCnt = 0; bgCnt < EmblemBgMap.Count; bgCnt++)
            {
                //　何もないデータはスルー
                // アイコンも背景も、指定のアセット情報がなかったらスルー
                if ((EmblemBgMap[bgCnt].Id <= 0) || ((string.IsNullOrEmpty(EmblemIconMap[iconCnt].AssetsName)) && (string.IsNullOrEmpty(EmblemBgMap[bgCnt].AssetsName))))
                {
                    continue;
                }
                // フレームを組み合わせる
                for (int frameCnt = 0; frameCnt < EmblemFrameMap.Count; frameCnt++)
                {
                    // Frames with Id 0 or less never take part in a combination.
                    if (EmblemFrameMap[frameCnt].Id <= 0)
                    {
                        continue;
                    }
                    // エンブレムの生成
                    TeamEmblemData newData = new TeamEmblemData();
                    // EmblemMapのサイズをIDにしている
                    newData.Id = EmblemMap.Count;
                    newData.IconId = EmblemIconMap[iconCnt].Id;
                    newData.BgId = EmblemBgMap[bgCnt].Id;
                    newData.FrameId = EmblemFrameMap[frameCnt].Id;
                    EmblemMap.Add(newData);
                }
            }
        }
        return true;
    }
    /// <summary>
    /// TeamEmblemBaseデータの登録
    /// </summary>
    private void SetupEmblemBaseData(List<TeamEmblemDataBase> list, TeamEmblemDataBase[] datas)
    {
        // Entries are appended in array order, so the combination loops follow that order.
        for (int i = 0; i < datas.Length; i++)
        {
            TeamEmblemDataBase data = datas[i];
            list.Add(data);
        }
    }
}
}
