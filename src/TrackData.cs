/*
 * Keeps a fixed table of up to 180 rail track cells on the town grid. Each cell stores its
 * orthogonal connections, a chosen pair of them, and the id of any station it sits on.
 * AddTrackInfo gathers connections from a TownBase, keeping rail cells, roads whose connect type
 * is Rail8Road, and station cells, while limiting stations to links within their own row. The pair
 * starts as the first two connections and can be replaced by ChangePrecedenceConnectInfo; removals
 * shift later slots down.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// トラックデータ
/// </summary>
public class TrackData
{
    /// <summary>
    /// Side of the map a dead-end track leaves through; row 0 is North and column 0 is West.
    /// </summary>
    public enum ConnectDir
    {
        North = 0,
        South,
        East,
        West
    }

    public int TrackCount
    {
        get
        {
            return trackCount;
        }
    }

    /// <summary>
    /// Gives every used slot a connection list and a two-entry pair array, so count and pair reads
    /// find them.
    /// </summary>
    public void Start()
    {
        for (int i = 0; i < trackCount; ++i)
        {
            if (trackDataList[i].connectInfoAll == null)
            {
                trackDataList[i].connectInfoAll = new List<SMasuInfo>();
            }
            if (trackDataList[i].connectInfo == null)
            {
                trackDataList[i].connectInfo = new SMasuInfo[2];
            }
        }
    }

    /// <summary>
    /// Returns the lowest slot at (row, col), or -1; a cell added twice is found at its first slot.
    /// </summary>
    public int GetTrackId(int row, int col)
    {
        int trackId = -1;
        for (int i = 0; i < trackCount; ++i)
        {
            if (row == GetRow(i) && col == GetCol(i))
            {
                trackId = i;
                break;
            }
        }
        return trackId;
    }

    public int GetRow(int trackId)
    {
        if (trackId < 0 || trackId >= trackCount)
        {
            return -1;
        }
        return trackDataList[trackId].masu.row;
    }

    public int GetCol(int trackId)
    {
        if (trackId < 0 || trackId >= trackCount)
        {
            return -1;
        }
        return trackDataList[trackId].masu.col;
    }

    public int GetConnectCount(int trackId)
    {
        if (trackId < 0 || trackId >= trackCount)
        {
            return 0;
        }
        return trackDataList[trackId].connectInfoAll.Count;
    }

    public SMasuInfo GetConnectInfo(int trackId, int connectId)
    {
        if (trackId < 0 || trackId >= trackCount)
        {
            return new SMasuInfo();
        }
        return trackDataList[trackId].connectInfoAll[connectId];
    }

    /// <summary>
    /// Tracks with fewer than two connections return false with a default info; GetConnectCount
    /// gives 0 for out-of-range ids, so those return false too. Otherwise connectId picks entry 0
    /// or 1 of the pair.
    /// </summary>
    public bool GetPrecedenceConnectInfo(int trackId, int connectId, out SMasuInfo info)
    {
        if (GetConnectCount(trackId) <= 1)
        {
            info = new TrackData.SMasuInfo();
            return false;
        }
                
        info = trackDataList[trackId].connectInfo[connectId];
               
        return true;
    }

    /// <summary>
    /// Any two cells are accepted; they need not come from connectInfoAll.
    /// </summary>
    public void ChangePrecedenceConnectInfo(int trackId, SMasuInfo info1, SMasuInfo info2)
    {
        if (trackId < 0 || trackId >= trackCount)
        {
            return;
        }
        trackDataList[trackId].connectInfo[0] = info1;
        trackDataList[trackId].connectInfo[1] = info2;
    }

    public int GetBuildingId(int trackId)
    {
        if (trackId < 0 || trackId >= trackCount)
        {
            return -1;
        }
        return trackDataList[trackId].stationId;
    }

    /// <summary>
    /// Station id of the lowest-index track on a station, or -1 when no track has one.
    /// </summary>
    public int GetMostGorgeousStationId()
    {
        int mostGorgeousTrackId = -1;
        for (int i = 0; i < trackCount; ++i)
        {
            if (trackDataList[i].stationId < 0)
            {
                continue;
            }
            if (mostGorgeousTrackId < 0)
            {
                mostGorgeousTrackId = i;
            }
        }

        if (mostGorgeousTrackId < 0)
        {
            return -1;
        }
        return trackDataList[mostGorgeousTrackId].stationId;
    }

    /// <summary>
    /// 道情報の追加
    /// </summary>
    public bool AddTrackInfo(int currentRow, int currentCol, ref TownBase townData)
    {
        // Returns false once all 180 slots are used.
        if (trackCount >= kMaxMasuDataNum)
        {
            return false;
        }
        trackDataList[trackCount].masu.row = currentRow;
        trackDataList[trackCount].masu.col = currentCol;
        trackDataList[trackCount].stationId = -1;
        if (trackDataList[trackCount].connectInfoAll == null)
        {
            trackDataList[trackCount].connectInfoAll = new List<TrackData.SMasuInfo>();
        }
        if (townData != null)
        {


            int heightNum = townData.GridHeightNum;
            int widthNum = townData.GridWidthNum;
            int heightEnd = currentRow + 1;
            int widthEnd = currentCol + 1;

            int stationId = -1;
            // Also fills stationId when this cell is on a station building.
            bool isOnStation = townData.IsOnStationBuilding(currentCol, currentRow, ref stationId);

            // 接続しているタウン道データを収集
            for (int r = currentRow - 1; r <= heightEnd; ++r)
            {
                // 地図外なら無効
                if (r < 0 || r >= heightNum)
                {
                    continue;
                }
                // A track on a station links only to the west and east cells in its own row.
                if (isOnStation && r != currentRow)
                {
                    continue;
                }
                // As in RoadData, the centre and diagonals are skipped, leaving the orthogonal
                // neighbours inside the map.
                for (int c = currentCol - 1; c <= widthEnd; ++c)
                {
                    // 地図外なら無効
                    if (c < 0 || c >= widthNum || (r != currentRow && c != currentCol))
                    {
                        continue;
                    }
                    // 基礎位置ならスキップ
                    if (r == currentRow && c == currentCol)
                    {
                        continue;
                    }
                    // 建物上にある場合はスキップ
                    // 建物関連で繋いでいて欲しいのは基礎のステーションだけ
                    var isBuildingStation = townData.IsOnStationBuilding(c, r);
                    var isBuilding = townData.IsOnBuilding(c, r);
                    // A building blocks the link unless it is a station.
                    if (isBuilding && !isBuildingStation)
                    {
                        continue;
                    }
                    var grid = townData.GetGridFileID(c, r);
                    var connectType = townData.GetGridType(c, r);
                    if (isBuildingStation && r != currentRow)
                    {
                        continue;
                    }
                    // 道でないならスキップ
                    if (!townData.IsRail(grid) && ((!townData.IsNormalRoad(grid) || connectType != TownCreation.EConnectType.Rail8Road) && (!isBuildingStation)))
                    {
                        continue;
                    }

                    // Reaching here means the neighbour is rail, a normal road of connect type
                    // Rail8Road, or a station cell.
                    TrackData.SMasuInfo WorkInfo;
                    WorkInfo.row = r;
                    WorkInfo.col = c;
                    trackDataList[trackCount].connectInfoAll.Add(WorkInfo);
                }
            }
            if (trackDataList[trackCount].connectInfo == null)
            {
                trackDataList[trackCount].connectInfo = new TrackData.SMasuInfo[2];
            }
            // With fewer than two connections the pair keeps its old contents, and
            // GetPrecedenceConnectInfo will not read it.
            if (trackDataList[trackCount].connectInfoAll.Count >= 2)
            {
                trackDataList[trackCount].connectInfo[0] = trackDataList[trackCount].connectInfoAll[0];
                trackDataList[trackCount].connectInfo[1] = trackDataList[trackCount].connectInfoAll[1];
            }
            // stationId stays -1 unless this cell is on a station.
            if (stationId >= 0)
            {
                trackDataList[trackCount].stationId = stationId;
            }
        }
        trackCount++;
        return true;
    }

    /// <summary>
    /// 道情報の削除
    /// </summary>
    public void DeleteTrackInfoAll()
    {
        // Lists are cleared in place; the pair arrays keep their contents.
        for (int i = 0; i < trackCount; ++i)
        {
            trackDataList[i].masu.row = 0;
            trackDataList[i].masu.col = 0;
            trackDataList[i].stationId = -1;
            if (trackDataList[i].connectInfoAll != null)
            {
                trackDataList[i].connectInfoAll.Clear();
            }
        }
        trackCount = 0;
    }

    /// <summary>
    /// 道情報の削除
    /// </summary>
    /// <param name="trackId"></param>
    public void DeleteTrackInfo(int trackId)
    {
        // 間のデータを前のデータで上書きして消去
        for (int i = trackId; i < trackCount - 1; ++i)
        {
            trackDataList[i].masu.row = trackDataList[i + 1].masu.row;
            trackDataList[i].masu.col = trackDataList[i + 1].masu.col;
            trackDataList[i].stationId = trackDataList[i + 1].stationId;
            // connectInfo is shifted along with the other fields, so the chosen pairs move with
            // their tracks.
            trackDataList[i].connectInfoAll = trackDataList[i + 1].connectInfoAll;
            trackDataList[i].connectInfo = trackDataList[i + 1].connectInfo;
        }
        // After the shift the last two slots share a list and a pair array; new ones for the freed
        // slot stop a later add from writing into the moved entry.
        trackDataList[trackCount - 1].masu.row = 0;
        trackDataList[trackCount - 1].masu.col = 0;
        trackDataList[trackCount - 1].stationId = -1;
        if (trackDataList[trackCount - 1].connectInfoAll != null)
        {
            trackDataList[trackCount - 1].connectInfoAll = new List<TrackData.SMasuInfo>();
        }
        if (trackDataList[trackCount - 1].connectInfo != null)
        {
            trackDataList[trackCount - 1].connectInfo = new TrackData.SMasuInfo[2];
        }
        trackCount--;
    }
 
    /// <summary>
    /// Same rule as RoadData.CanTownOutFromRoad. A border track with exactly one inward connection
    /// reports its side; a track at column 0 joined only to column 1 in its row gives West. On
    /// false dir is unchanged.
    /// </summary>
    public bool CanTownOutFromTrack(int trackId, int rowNum, int colNum, ref ConnectDir dir)
    {
        int connectCnt = GetConnectCount(trackId);
        if (connectCnt <= 0 || connectCnt >= 2)
        {
            // 行き止まり以外
            return false;
        }
        int c = GetCol(trackId);
        int r = GetRow(trackId);
        if (c >= 1 && c < colNum - 1 && r >= 1 && r < rowNum - 1)
        {
            // 内側の道なら除外
            return false;
        }
        SMasuInfo info = GetConnectInfo(trackId, 0);
        if (r == 0 && r == info.row - 1)
        {
            dir = ConnectDir.North;
            return true;
        }
        else if (r == rowNum - 1 && r == info.row + 1)
        {
            dir = ConnectDir.South;
            return true;
        }
        else if (c == 0 && c == info.col - 1)
        {
            dir = ConnectDir.West;
            return true;
        }
        else if (c == colNum - 1 && c == info.col + 1)
        {
            dir = ConnectDir.East;
            return true;
        }
        return false;
    }


    /// <summary>
    /// Number of used slots at the front of trackDataList.
    /// </summary>
    private int trackCount = 0;
    /// <summary>
    /// Row and column of one grid cell; a default value is (0,0).
    /// </summary>
    public struct SMasuInfo
    {
        public int row;
        public int col;
    }

    /// <summary>
    /// Edited in place through trackDataList[i]; its list and array are references that
    /// DeleteTrackInfo moves between slots.
    /// </summary>
    private struct STrackInfo
    {
        public SMasuInfo masu;                  // マス
        public int stationId;                   // 駅ID
        public List<TrackData.SMasuInfo> connectInfoAll;                  // 接続先
        public SMasuInfo[] connectInfo;                  // 接続先を２つに絞ったもの
    }

    public const int kMaxMasuDataNum = 180;
    private STrackInfo[] trackDataList = new STrackInfo[kMaxMasuDataNum];      //トラックの情報
}
