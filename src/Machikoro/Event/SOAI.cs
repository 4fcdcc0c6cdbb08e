using Machikoro;
namespace Machikoro.Event {
/// <summary>
/// AI
/// </summary>
public class SOAI : SOBase {

    /// <summary>
    /// AIのマスターデータ
    /// </summary>
    public AIData[] Data;

    //基底プレハブがリストの場合はこれを上書きしてリストを返す処理を定義
    public override object BaseData {

        // Exposes the array through BaseData so list-based loading receives it as a whole.
        get {

            return Data;
        }
    }
}
}
