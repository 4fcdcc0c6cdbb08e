/*
 * Tracks the grid cells where a normal road has the Rail8Road connect type, in a fixed table of
 * kMaxMasuDataNum slots. Setup scans the town grid to fill the table. OnCrossover marks a cell
 * closed, and each Update turns that mark into a short waitTime and then clears it, so a crossing
 * stays closed only while OnCrossover keeps being called. IsShutOff and the index lookups search
 * the whole table.
 */
using UnityEngine;

using Machikoro;

public class TownCrossover : EngineBehaviour
{
    public const int kMaxMasuDataNum = 180;
    
    struct SCrossoverInfo
    {
        public TrackData.SMasuInfo masu;
        public bool isShutOff;  
        public float waitTime;
    }

    int crossoverCount = 0;
    /// <summary>
    /// Slots past crossoverCount hold row and col -1 after ResetCrossoverData.
    /// </summary>
    SCrossoverInfo[] crossoverList = new SCrossoverInfo[kMaxMasuDataNum];
    TownBase townData;


    public bool IsShutOff(int row, int col)
    {
        for(var i=0; i<crossoverList.Length; ++i)
        {
            if (crossoverList[i].masu.row == row && crossoverList[i].masu.col == col)
            {
                // A cell is closed either by a mark made since the last Update or by leftover
                // waitTime.
                return crossoverList[i].isShutOff || 0 < crossoverList[i].waitTime;
            }
        }

        return false;
    }

    public bool IsWithinRangeShutOff(int row, int col, Vector3 currentPos, float width)
    {
        if (townData == null)
        {
            return false;
        }

        Vector3 crossoverPos = townData.GetGridPos(col, row);
        // Only tests whether currentPos lies strictly inside a square of half-size width around
        // the cell on x and z; the shut state is not read. For a cell at x 10 with width 2, x must
        // lie between 8 and 12, exclusive.
        if (crossoverPos.x - width < currentPos.x && crossoverPos.x + width > currentPos.x
            && crossoverPos.z - width < currentPos.z && crossoverPos.z + width > currentPos.z)
        {
            // 設置範囲内にいる。
            return true;
        }

        return false;
    }

    public int GetCrossoverIndex(int row, int col)
    {
        for (var i = 0; i < crossoverList.Length; ++i)
        {
            if (crossoverList[i].masu.row == row && crossoverList[i].masu.col == col)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetCount()
    {
        return crossoverCount;
    }

    public TrackData.SMasuInfo GetMasuInfo(int index)
    {
        // Bounds use the table length, not crossoverCount, so an unused slot returns its -1 row
        // and col.
        if (index < 0 || index >= crossoverList.Length)
        {
            return new TrackData.SMasuInfo();
        }
        return crossoverList[index].masu;
    }

    public void OnCrossover(int index)
    {
        if (index < 0 || index >= crossoverList.Length)
        {
            return;
        }
        crossoverList[index].isShutOff = true;
        crossoverList[index].waitTime = 0f;
    }
    

    void Awake()
    {
        ResetCrossoverData();
    }

    void Update()
    {
        if (crossoverCount <= 0)
        {
            // 交差無し。
            return;
        }

        for (var i = 0; i < crossoverList.Length; ++i)
        {
            if (0 < crossoverList[i].waitTime)
            {
                crossoverList[i].waitTime -= Engine.GameDeltaTime;
            }

            if (crossoverList[i].isShutOff)
            {
                // 閉じるためにはタイマーが動いてないと駄目。
                crossoverList[i].waitTime = 0.01f;   // isShutOffで判断。waitTimeは余韻処理。すぐに余韻消す必要無し。
            }
            crossoverList[i].isShutOff = false;
        }
    }


    public void Setup(TownBase data)
    {
        townData = data;
        // A null data argument returns here and leaves the previous table in place.
        if (townData == null)
        {
            return;
        }

        if (0 < crossoverCount)
        {
            // ２回以上Setupする場合はリセットは必ず必要。
            ResetCrossoverData();
        }

        var h = townData.GridHeightNum;
        var w = townData.GridWidthNum;
        for (var r = 0; r < h; ++r)
        {
            for (var c = 0; c < w; ++c)
            {
                var fileID = townData.GetGridFileID(c, r);
                var type = townData.GetGridType(c, r);
                if (!townData.IsNormalRoad(fileID) || type != TownCreation.EConnectType.Rail8Road)
                {
                    continue;
                }

                // Each match takes the next slot, so the grid must have at most kMaxMasuDataNum
                // such cells.
                crossoverList[crossoverCount].masu.row = r;
                crossoverList[crossoverCount].masu.col = c;
                crossoverList[crossoverCount].isShutOff = false;
                crossoverList[crossoverCount].waitTime = 0f;
                ++crossoverCount;
            }
        }
    }

    public void ResetCrossoverData()
    {
        for (var i = 0; i < crossoverList.Length; ++i)
        {
            crossoverList[i].masu.row = -1;
            crossoverList[i].masu.col = -1;
            crossoverList[i].isShutOff = false;
            crossoverList[i].waitTime = 0f;
        }
        crossoverCount = 0;
    }

}
