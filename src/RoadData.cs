/*
 * Keeps a fixed table of up to 180 road cells on the town grid and answers grid, position and
 * routing queries over it. Each cell stores its world position, its road neighbours to the north,
 * south, west and east, and one adjacent building id. AddRoadInfo rejects a full table or a cell
 * already present, records the cell, fills neighbours and the adjacent building from the TownBase
 * when one is given, then raises the count and rebuilds the shared list of buildings reachable
 * from any road. Used entries sit in slots 0 to RoadCount-1, and removals shift later slots down.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ロードデータ
/// </summary>
public class RoadData
{
    
    /// <summary>
    /// Side of the map a dead-end road leaves through, as reported by CanTownOutFromRoad; row 0 is
    /// North and column 0 is West.
    /// </summary>
    public enum ConnectDir
    {
        North = 0,
        South,
        East,
        West
    }

    /// <summary>
    /// Changed only by RegistryNpc (+1) and DeleteAllRegistryNpc (back to 0).
    /// </summary>
    public int RegistryNpcNum
    {
        get;
        private set;
    }

    public int RoadCount
    {
        get
        {
            return roadCount;
        }
    }

    /// <summary>
    /// 登録可能なNPCの最大数の取得
    /// </summary>
    /// <returns></returns>
    public int GetRegistryNpcMaxNum()
    {
        // Fewer than three roads allow no NPCs, three or four allow three, and from five on the
        // limit equals the road count: 2 roads give 0, 4 give 3, 7 give 7.
        if (RoadCount < 3)
        {
            return 0;
        }
        else if (RoadCount < 5)
        {
            // 3人下限
            return 3;  
        }
        else
        {
            // ロードの数
            return RoadCount;
        }
    }

    /// <summary>
    /// NPCの登録
    /// </summary>
    /// <param name="npcId"></param>
    public void RegistryNpc(int npcId)
    {
        // Only the count grows; the id is not stored.
        RegistryNpcNum++;
    }

    /// <summary>
    /// 登録済みのNPCを全削除
    /// </summary>
    public void DeleteAllRegistryNpc()
    {
        RegistryNpcNum = 0;
    }

    /// <summary>
    /// Gives every used slot a connection list, so GetConnectCount can read Count on it.
    /// </summary>
    public void Setup()
    {
        for (int i = 0; i < roadCount; ++i)
        {
            if (roadDataList[i].connectInfoAll == null)
            {
                roadDataList[i].connectInfoAll = new List<TrackData.SMasuInfo>();
            }
        }
    }

    public int GetRow(int roadId)
    {
        if (roadId < 0 || roadId >= roadCount)
        {
            return -1;
        }
        return roadDataList[roadId].masu.row;
    }

    public int GetCol(int roadId)
    {
        if (roadId < 0 || roadId >= roadCount)
        {
            return -1;
        }
        return roadDataList[roadId].masu.col;
    }

    public Vector3 GetPos(int roadId)
    {
        if (roadId < 0 || roadId >= roadCount)
        {
            return new Vector3();
        }
        return roadDataList[roadId].pos;
    }

    /// <summary>
    /// Linear scan for the slot at (row, col), or -1; AddRoadInfo rejects duplicates, so at most
    /// one slot matches.
    /// </summary>
    public int GetRoadId(int row, int col)
    {
        int roadId = -1;
        for (int i = 0; i < roadCount; ++i)
        {
            if (row == GetRow(i) && col == GetCol(i))
            {
                roadId = i;
                break;
            }
        }
        return roadId;
    }

    /// <summary>
    /// Picks the road whose stored position is nearest pos by squared distance and returns its row
    /// in x and column in y; with &lt;= a tie goes to the later slot, and with no roads x stays -1
    /// and the result is false.
    /// </summary>
    public bool GetGridIdFromPos(Vector3 pos, out int x, out int y)
    {
        x = -1;
        y = -1;
        float sqrLength = -1.0f;
        for (int i = 0; i < RoadCount; ++i)
        {
            Vector3 dif = pos - GetPos(i);
            float difSqrLength = dif.sqrMagnitude;
            if (sqrLength < 0.0f || difSqrLength <= sqrLength)
            {
                x = GetRow(i);
                y = GetCol(i);
                sqrLength = difSqrLength;
            }
        }
        return x >= 0;
    }

    /// <summary>
    /// Building stored by SetupAdjacentBuildingList, or -1 when none overlapped or the id is out of
    /// range.
    /// </summary>
    public int GetAdjacentBuldingId(int roadId)
    {
        if (roadId < 0 || roadId >= roadCount)
        {
            return -1;
        }
        return roadDataList[roadId].adjacentBuildingId;
    }

    public int GetConnectCount(int roadId)
    {
        if (roadId < 0 || roadId >= roadCount)
        {
            return 0;
        }
        return roadDataList[roadId].connectInfoAll.Count;
    }

    /// <summary>
    /// An out-of-range roadId gives a default entry with row 0 and col 0; connectId must be below
    /// GetConnectCount(roadId).
    /// </summary>
    public TrackData.SMasuInfo GetConnectInfo(int roadId, int connectId)
    {
        if (roadId < 0 || roadId >= roadCount)
        {
            return new TrackData.SMasuInfo();
        }
        return roadDataList[roadId].connectInfoAll[connectId];
    }

    /// <summary>
    /// 道情報の追加
    /// </summary>
    public bool AddRoadInfo(int currentRow, int currentCol, ref TownBase townData)
    {
        // A full table returns false and changes nothing.
        if (roadCount >= kMaxMasuDataNum)
        {
            return false;
        }
        // 一致するデータを検索して登録済みかを判定
        for (int i = 0; i < roadCount; ++i)
        {
            if (roadDataList[i].masu.row == currentRow && roadDataList[i].masu.col == currentCol)
            {
                return false;
            }
        }
        roadDataList[roadCount].masu.row = currentRow;
        roadDataList[roadCount].masu.col = currentCol;
        roadDataList[roadCount].pos = townData.GetGridPos(currentCol, currentRow);
        roadDataList[roadCount].adjacentBuildingId = -1;
        // A reused slot keeps its emptied list; only a never-used slot gets a new one.
        if (roadDataList[roadCount].connectInfoAll == null)
        {
            roadDataList[roadCount].connectInfoAll = new List<TrackData.SMasuInfo>();
        }
        if (townData != null)
        {
            int heightNum = townData.GridHeightNum;
            int widthNum = townData.GridWidthNum;
            int heightEnd = currentRow + 1;
            int widthEnd = currentCol + 1;

            // 接続しているタウン道データを収集
            for (int r = currentRow - 1; r <= heightEnd; ++r)
            {
                // 地図外なら無効
                if (r < 0 || r >= heightNum)
                {
                    continue;
                }
                // The check below drops the centre and the four diagonals of the 3x3 block, so
                // only orthogonal neighbours inside the map are examined; for (0,0) just (0,1) and
                // (1,0) remain.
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
                    var isBuilding = townData.IsOnBuilding(c, r);
                    if (isBuilding)
                    {
                        continue;
                    }
                    // A neighbour becomes a connection when no building covers it and its grid
                    // file id counts as a normal road.
                    var grid = townData.GetGridFileID(c, r);
                    var connectType = townData.GetGridType(c, r);
                    // 道でないならスキップ
                    if (!townData.IsNormalRoad(grid))
                    {
                        continue;
                    }

                    TrackData.SMasuInfo roadInfo;
                    roadInfo.row = r;
                    roadInfo.col = c;
                    roadDataList[roadCount].connectInfoAll.Add(roadInfo);
                }
            }
            // Runs before the increment, while roadCount still indexes the new slot.
            SetupAdjacentBuildingList(roadCount, ref townData);
        }
        roadCount++;
        // Called after the increment so the new road is inside the loop; the reachable list is
        // rebuilt from scratch on every add.
        SetupCanAccessBuildingList(ref townData);
        return true;
    }

    /// <summary>
    /// 道情報の削除
    /// </summary>
    public void DeleteRoadInfoAll()
    {
        for (int i = 0; i < roadCount; ++i)
        {
            // Lists are cleared rather than dropped, so later adds reuse them.
            roadDataList[i].masu.row = 0;
            roadDataList[i].masu.col = 0;
            roadDataList[i].adjacentBuildingId = -1;
            if (roadDataList[i].connectInfoAll != null)
            {
                roadDataList[i].connectInfoAll.Clear();
            }
        }
        roadCount = 0;
        buildingList.Clear();

        DeleteAllRegistryNpc();
    }

    /// <summary>
    /// 道情報の削除
    /// </summary>
    /// <param name="roadId"></param>
    public void DeleteRoadInfo(int roadId)
    {
        // 間のデータを前のデータで上書きして消去
        for (int i = roadId; i < roadCount - 1; ++i)
        {
            // Each later slot moves down one place, list reference included, so every road id
            // above roadId drops by one; roadId must be a valid id.
            roadDataList[i].masu.row = roadDataList[i + 1].masu.row;
            roadDataList[i].masu.col = roadDataList[i + 1].masu.col;
            roadDataList[i].pos = roadDataList[i + 1].pos;
            roadDataList[i].adjacentBuildingId = roadDataList[i + 1].adjacentBuildingId;
            roadDataList[i].connectInfoAll = roadDataList[i + 1].connectInfoAll;
        }
        roadDataList[roadCount - 1].masu.row = 0;
        roadDataList[roadCount - 1].masu.col = 0;
        // After the shift the last two slots share one list; a new list for the freed slot keeps a
        // later AddRoadInfo from appending into the moved entry's connections.
        if (roadDataList[roadCount - 1].connectInfoAll != null)
        {
            roadDataList[roadCount - 1].connectInfoAll = new List<TrackData.SMasuInfo>();
        }
        roadCount--;
    }

    /// <summary>
    /// アクセス可能な建物を調べるリスト
    /// </summary>
    public List<int> GetCanAccessBuildingList()
    {
        // Returns the internal list itself, which each AddRoadInfo clears and refills.
        return buildingList;
    }

    /// <summary>
    /// Stores the first building, by index, whose footprint overlaps a band 2.5 wide in x around
    /// the road and reaching from the road's z to z + 2.5. For example, a road at (0,0,0) and a
    /// 2-by-2 building at (0,0,2) span x -1..1 and z 1..3, both overlapping, so that building is
    /// taken. With no match the id stays -1.
    /// </summary>
    private void SetupAdjacentBuildingList(int roadId, ref TownBase townData)
    {
        if (townData == null)
        {
            return;
        }
        int masuNum = townData.GetBuildingCount();
        int r = roadDataList[roadId].masu.row;
        int c = roadDataList[roadId].masu.col;
        Vector3 gridPos = townData.GetGridPos(c, r);
        float roadLength = 1.25f;
        for (int i = 0; i < masuNum; ++i)
        {
            // 建物のサイズから判定してみる
            Vector3 bPos = townData.GetBuildingPos(i);
            Vector2 bSize = townData.GetBuildingSize(i);
            float halfLength = bSize.x * 0.5f;
            float halfHeight = bSize.y * 0.5f;

            // X edges must overlap strictly, while z edges may just touch.
            if ((bPos.x - halfLength < gridPos.x + roadLength && bPos.x + halfLength > gridPos.x - roadLength) 
                && (bPos.z - halfHeight <= gridPos.z + 2.5f && bPos.z + halfHeight >= gridPos.z))
            {
                roadDataList[roadId].adjacentBuildingId = i;
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds buildingList with every building touching any of four 1.25-wide strips centred on
    /// the edges of the 2.5 square around each road cell. Rects here hold left, top, right and
    /// bottom in x, y, width and height, with top the larger z.
    /// </summary>
    private void SetupCanAccessBuildingList(ref TownBase townData)
    {
        buildingList.Clear();
        if (townData == null)
        {
            return;
        }

        float roadLength = 1.25f;
        float halfLength = roadLength * 0.5f;

        int buildingNum = townData.GetBuildingCount();
        for (int i = 0; i < roadCount; ++i)
        {
            int r = roadDataList[i].masu.row;
            int c = roadDataList[i].masu.col;
            Vector3 gridPos = townData.GetGridPos(c, r);
            // For a road at x = z = 0 the strips are x -1.875..-0.625 and 0.625..1.875 over z
            // -1.25..1.25, and z 0.625..1.875 and -1.875..-0.625 over x -1.25..1.25.
            Rect upRect = new Rect(gridPos.x - roadLength - halfLength, gridPos.z + roadLength, gridPos.x - roadLength + halfLength, gridPos.z - roadLength);
            Rect leftRect = new Rect(gridPos.x - roadLength, gridPos.z + roadLength + halfLength, gridPos.x + roadLength, gridPos.z + roadLength - halfLength);
            Rect rightRect = new Rect(gridPos.x + roadLength - halfLength, gridPos.z + roadLength, gridPos.x + roadLength + halfLength, gridPos.z - roadLength);
            Rect downRect = new Rect(gridPos.x - roadLength, gridPos.z - roadLength + halfLength, gridPos.x + roadLength, gridPos.z - roadLength - halfLength);

            for (int Num = 0; Num < buildingNum; ++Num)
            {
                // A building already listed is skipped, so each id appears once.
                if (buildingList.Contains(Num))
                {
                    continue;
                }
                Vector3 bPos = townData.GetBuildingPos(Num);
                Vector2 bSize = townData.GetBuildingSize(Num);
                float halfBLength = bSize.x * 0.5f;
                float halfBHeight = bSize.y * 0.5f;

                Rect buildRect = new Rect(bPos.x - halfBLength, bPos.z + halfBHeight, bPos.x + halfBLength, bPos.z - halfBHeight);


                if (IsHitSquare(buildRect, upRect)
                   || IsHitSquare(buildRect, leftRect)
                   || IsHitSquare(buildRect, rightRect)
                   || IsHitSquare(buildRect, downRect))
                {
                    buildingList.Add(Num);
                }
            }
        }
    }

    /// <summary>
    /// Inclusive overlap on that left, top, right, bottom layout: the x ranges must meet, and each
    /// rect's top must reach the other's bottom.
    /// </summary>
    private bool IsHitSquare(Rect rect1, Rect rect2)
    {
        if (rect1.x <= rect2.width
           && rect1.width >= rect2.x
          && rect1.y >= rect2.height
           && rect1.height <= rect2.y)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Scores cells by steps from the road nearest pos. That cell gets 0, and each pass gives the
    /// orthogonal neighbours of every scored road cell that score plus one, lowering any larger
    /// score. Only road cells pass scores on, yet non-road neighbours inside rowNum by colNum
    /// receive one too. Example: root (2,3) with roads (2,4) and (2,5) scores them 1 and 2.
    /// </summary>
    public bool GetRootPointListFromPos(Vector3 pos, ref int[,] pointList, int rowNum, int colNum)
    {
        if (pointList == null)
        {
            return false;
        }
        // The reset covers a fixed 12 by 15 block, so pointList must be at least that size
        // whatever rowNum and colNum are.
        for (int i = 0; i < 12; ++i)
        {
            for (int j = 0; j < 15; ++j)
            {
                pointList[i, j] = -1;
            }
        }

        int rootRow = -1;
        int rootCol = -1;
        if (!GetGridIdFromPos(pos, out rootRow, out rootCol))
        {
            return false;
        }

        bool isEndCalc = false;
        pointList[rootRow, rootCol] = 0;
        while (!isEndCalc)
        {
            isEndCalc = true;
            bool isUpdated = false;
            for (int i = 0; i < RoadCount; ++i)
            {
                int r = GetRow(i);
                int c = GetCol(i);
                if (pointList[r, c] >= 0)
                {
                    int connectPoint = pointList[r, c] + 1;
                    int heightEnd = r + 1;
                    int widthEnd = c + 1;
                    for (int h = r - 1; h <= heightEnd; ++h)
                    {
                        // 地図外なら無効
                        if (h < 0 || h >= rowNum)
                        {
                            continue;
                        }
                        for (int w = c - 1; w <= widthEnd; ++w)
                        {
                            // 地図外なら無効
                            if (w < 0 || w >= colNum || (h != r && w != c))
                            {
                                continue;
                            }
                            // 基礎位置ならスキップ
                            if (h == r && w == c)
                            {
                                continue;
                            }
                            // 登録データがないか、登録ポイントよりこの経路を通るポイントが小さいならポイントを上書き
                            if (pointList[h, w] < 0 || pointList[h, w] > connectPoint)
                            {
                                pointList[h, w] = connectPoint;
                                isUpdated = true;
                            }
                        }
                    }
                }
            }
            // 次の繰り返しを行うか判定
            for (int i = 0; i < RoadCount; ++i)
            {
                int r = GetRow(i);
                int c = GetCol(i);
                // Repeats until every road has a score. A road not reachable from the start never
                // gets one, so the loop also ends once a pass changes no score.
                if (pointList[r, c] < 0 && isUpdated)
                {
                    isEndCalc = false;
                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True for a border road with exactly one connection that points inward, with dir set to its
    /// side. North, South, West and East are tried in that order, so a corner takes the first side
    /// its neighbour fits. A road at (0,5) joined only to (1,5) gives North; on false dir is
    /// unchanged.
    /// </summary>
    public bool CanTownOutFromRoad(int roadId, int rowNum, int colNum, ref ConnectDir dir)
    {
        int connectCnt = GetConnectCount(roadId);
        if (connectCnt <= 0 || connectCnt >= 2)
        {
            // 行き止まり以外
            return false;
        }
        int c = GetCol(roadId);
        int r = GetRow(roadId);
        if (c >= 1 && c < colNum - 1 && r >= 1 && r < rowNum - 1)
        {
            // 内側の道なら除外
            return false;
        }
        TrackData.SMasuInfo info = GetConnectInfo(roadId, 0);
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
    /// Number of used slots at the front of roadDataList.
    /// </summary>
    private int roadCount = 0;
    
    /// <summary>
    /// Edited in place through roadDataList[i]; its list is a reference that DeleteRoadInfo moves
    /// between slots.
    /// </summary>
    private struct SRoadInfo
    {
        public TrackData.SMasuInfo masu;        // マス
        public Vector3 pos;                     // 座標
        public int adjacentBuildingId;          // 隣接建物ID

        public List<TrackData.SMasuInfo> connectInfoAll;                  // 接続先、候補
    }

    public const int kMaxMasuDataNum = 180;
    private SRoadInfo[] roadDataList = new SRoadInfo[kMaxMasuDataNum];         //道の情報
    
    /// <summary>
    /// Building ids reachable from any road.
    /// </summary>
    private List<int> buildingList = new List<int>();
     
}
