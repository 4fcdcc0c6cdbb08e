using System.Collections;
using WebApi;

// アナリティクス: KPI進行の送信
public partial class AnalysisManager
{
    /// <summary>
    /// Sends the slot busy points at through the KpiProgress API. While it is sent, Set fills the
    /// other slot and Update starts nothing; afterwards the other slot is the next to send. A failed
    /// send keeps its events in front of the ones recorded meanwhile.
    /// </summary>
    private IEnumerator ExecKpiProgress()
    {
        int sending = busy;
        string progressCode = request[sending];
        idx = (sending + 1) % request.Length;
        busy = -1;

        KpiProgress api = new KpiProgress(progressCode);
        yield return EngineSingleton<WebApiManager>.Instance.Post(api);

        request[sending] = null;
        if (api.Error != WebApiErrorCode.OK)
        {
            request[idx] = request[idx] == null ? progressCode : progressCode + "," + request[idx];
        }
        busy = idx;
    }
}
