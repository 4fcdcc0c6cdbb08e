// --------------------
// BattleRoadData.cs
// 2017/02/01
//
// @brief:道情報
// --------------------

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fixed pool of road points kept in slots, each with a neighbour list rebuilt from distance.
/// Setup must run before AddRoadData, because the lists are created there.
/// </summary>
public class BattleRoadData
{
    public const float kPlaneSize = 3.0f;                //!< 板の大きさ
    public const float kRoadHalfSize = 3.0f;             //!< 道の板の半分
    /// <summary>
    /// 8 * 12 + 2 = 98 slots in total.
    /// </summary>
    public const int kMaxRoadDataNum = 8 * 12 + 2;    //!< 道のデータ最大数(プレイヤー数＊マップ幅(プレイヤーは12固定)＋味方と繋げる道＊４プレイヤー)

    /// <summary>
    /// 一つの道のデータ
    /// </summary>
    private struct SRoadData
    {
        public Vector3 pos;    //!< 座標
        public bool isRegisted;                 //!< 登録しているかどうか
        public List<int> connectRoadIdList;   //!< 繋がっている道のリスト
    }
    private SRoadData[] roadData = new SRoadData[BattleRoadData.kMaxRoadDataNum];

    private int roadCount = 0;  //!< 登録済みの道の数
    public int RoadCount { get { return this.roadCount; } }     //!< 登録済みの道の数

    /// <summary>
    /// 道データ初期化
    /// </summary>
    public void Setup()
    {
        // Clears registration but keeps the neighbour lists; AddRoadData empties a list when it
        // reuses that slot.
        this.roadCount = 0;
        for (int i = 0; i < BattleRoadData.kMaxRoadDataNum; i++)
        {
            this.roadData[i].isRegisted = false;
            if (this.roadData[i].connectRoadIdList == null)
            {
                this.roadData[i].connectRoadIdList = new List<int>();
            }
        }
    }

    /// <summary>
    /// 近い道のIDを返す
    /// </summary>
    /// <param name="pos">座標</param>
    /// <returns>道のID</returns>
    public int GetNearestRoadId(Vector3 pos)
    {
        int roadId = -1;
        float minRoadPos = -1f;
        for (int i = 0; i < BattleRoadData.kMaxRoadDataNum; i++)
        {
            if (!this.roadData[i].isRegisted)
            {
                continue;
            }

            // 次の道との距離
            Vector3 distVec = pos - this.roadData[i].pos;
            float roadPos = distVec.sqrMagnitude;
            // The first registered slot seeds the minimum, and <= lets a later slot win a tie.
            // Returns -1 when nothing is registered.
            if (roadId < 0 || roadPos <= minRoadPos)
            {
                roadId = i;
                minRoadPos = roadPos;
            }
        }

        return roadId;
    }


    /// <summary>
    /// 道の座標を返す
    /// </summary>
    /// <param name="roadId">道のID</param>
    /// <returns>道の座標</returns>
    public Vector3 GetPosition( int roadId )
    {
        // Checked against the count rather than the capacity. Slots fill from the first free one
        // and only Setup unregisters them, so registered ids run from 0 to RoadCount - 1.
        // Out-of-range ids give the zero vector.
        if( roadId < 0 || roadId >= this.roadCount )
        {
            return new Vector3();
        }

        return this.roadData[roadId].pos;
    }

    /// <summary>
    /// 道と繋がっている道の数を返す
    /// </summary>
    /// <param name="roadId">道のID</param>
    /// <returns>繋がっている道のID</returns>
    public int GetConnectCount( int roadId )
    {
        if (roadId < 0 || roadId >= this.roadCount)
        {
            return 0;
        }

        return this.roadData[roadId].connectRoadIdList.Count;
    }

    /// <summary>
    /// 道と繋がっている道のIDを返す
    /// </summary>
    /// <param name="roadId">道のID</param>
    /// <param name="connectId">繋がっている道の配列番号</param>
    /// <returns>繋がっている道のID</returns>
    public int GetConnectInfo( int roadId, int connectId )
    {
        if (roadId < 0 || roadId >= this.roadCount)
        {
            return -1;
        }

        // connectId is not checked; keep it below GetConnectCount(roadId).
        return this.roadData[roadId].connectRoadIdList[connectId];
    }

    /// <summary>
    /// 道データを追加する
    /// </summary>
    /// <param name="pos">座標</param>
    /// <returns>登録した道のID</returns>
    public int AddRoadData(Vector3 pos)
    {
        if (BattleRoadData.kMaxRoadDataNum <= this.roadCount)
        {
            return -1;
        }

        // 一箇所登録
        int idx = -1;
        // The first free slot is remembered while the scan goes on, because every registered road
        // must still be checked for overlap. A point closer than 1.5 to any registered road is
        // rejected with -1; for example, a road at (0,0,0) blocks (1,0,1), whose squared distance
        // of 2 is below 2.25.
        for (int i = 0; i < BattleRoadData.kMaxRoadDataNum; i++)
        {
            if (!this.roadData[i].isRegisted)
            {
                if (idx < 0)
                {
                    idx = i;
                }
                continue;
            }
            else if ((pos - this.roadData[i].pos).sqrMagnitude < (1.5f*1.5f) )
            {
                // 道に埋まっている
                return -1;
            }
        }

        if (idx < 0)
        {
            return -1;
        }

        this.roadData[idx].pos = pos;
        this.roadData[idx].isRegisted = true;
        // Clears links left from an earlier use of the slot; links come only from
        // setupConnectData.
        this.roadData[idx].connectRoadIdList.Clear();

        this.roadCount++;

        return idx;
    }

    /// <summary>
    /// 全ての道のデータを更新する
    /// </summary>
    public void setupConnectData()
    {
        for (int i = 0; i < BattleRoadData.kMaxRoadDataNum; i++)
        {
            // The links are rebuilt on each run, so a full run can be repeated after roads are added.
            this.setupConnectData(i);
        }
    }

    /// <summary>
    /// 指定の道と繋がっている道のデータを設定する
    /// </summary>
    /// <param name="roadId">道のID</param>
    private void setupConnectData( int roadId )
    {
        if (!this.roadData[roadId].isRegisted)
        {
            return;
        }

        this.roadData[roadId].connectRoadIdList.Clear();
        Vector3 pos = this.roadData[roadId].pos;
        for (int i = 0; i < BattleRoadData.kMaxRoadDataNum; i++)
        {
            if( i == roadId || !this.roadData[i].isRegisted )
            {
                continue;
            }

            //繋がる幅広めに見てみる
            pos.y = this.roadData[i].pos.y;
            if ((pos - this.roadData[i].pos).sqrMagnitude <= (7.0f*7.0f))
            {
                this.roadData[roadId].connectRoadIdList.Add(i);
            }
        }
    }

}
