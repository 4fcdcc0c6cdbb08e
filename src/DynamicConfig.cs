/*
 * Server-supplied settings reached through the client view model. Each static accessor calls Get
 * and returns a fallback when the config is missing: false for the flags, 20 for TimeToSendGold,
 * and null for the lists. The list properties copy the five numbered fields into the config's own
 * arrays on every read and return those arrays.
 */
using System;
using Machikoro;

[Serializable]
public class DynamicConfig
{
    public bool reverts_coin;
    public bool firebase_required;
    public float timeToSendGold;
    // 定期報酬区切り時間01
    public int TownGoldHourInterval1;
    // 定期報酬区切り時間02
    public int TownGoldHourInterval2;
    // 定期報酬区切り時間03
    public int TownGoldHourInterval3;
    // 定期報酬区切り時間04
    public int TownGoldHourInterval4;
    // 定期報酬区切り時間05
    public int TownGoldHourInterval5;
    // 定期報酬の生成レート01
    public float TownGoldIntervalRate1;
    // 定期報酬の生成レート02
    public float TownGoldIntervalRate2;
    // 定期報酬の生成レート03
    public float TownGoldIntervalRate3;
    // 定期報酬の生成レート04
    public float TownGoldIntervalRate4;
    // 定期報酬の生成レート05
    public float TownGoldIntervalRate5;

    // 定期報酬区切り時間　Array
    public int[] townGoldHourIntervalList = new int[5];
    // 定期報酬の生成レート
    public float[] townGoldIntervalRateList = new float[5];

    /// <summary>
    /// Returns null when the view model, its server model or the dynamic config is missing.
    /// </summary>
    public static DynamicConfig Get() {
        var vm = MachikoroClient.ViewModel;
        var model = vm != null ? vm.ServerModel : null;
        return model != null ? model.dynamic_config : null;
    }

    /// <summary>
    /// Returns false when no config is available.
    /// </summary>
    public static bool RevertsCoin {
        get {
            var config = Get();
            return (config != null) && config.reverts_coin;
        }
    }
    
    public static bool FirebaseRequired
    {
        get
        {
            var config = Get();
            return (config != null) && config.firebase_required;
        }
    }

    /// <summary>
    /// Returns 20 when no server config is available.
    /// </summary>
    public static float TimeToSendGold
    {
        get
        {
            var config = Get();
            // サーバから設定が取れなかった時は20分に設定しておく
            if ( config == null) {
                return 20f;
            }
            return (config != null) ? config.timeToSendGold : 20f;
        }
    }

    /// <summary>
    /// Callers must handle null. The returned array belongs to the config and is refilled from
    /// TownGoldHourInterval1..5 on every read, so changes made to it are overwritten at the next
    /// access.
    /// </summary>
    public static int[] TownGoldHourIntervalList {
        get
        {
            var config = Get();
            if (config == null)
                return null;

            config.townGoldHourIntervalList[0] = config.TownGoldHourInterval1;
            config.townGoldHourIntervalList[1] = config.TownGoldHourInterval2;
            config.townGoldHourIntervalList[2] = config.TownGoldHourInterval3;
            config.townGoldHourIntervalList[3] = config.TownGoldHourInterval4;
            config.townGoldHourIntervalList[4] = config.TownGoldHourInterval5;
            return config.townGoldHourIntervalList;
        }
    }

    /// <summary>
    /// Same pattern as TownGoldHourIntervalList, using the TownGoldIntervalRate1..5 fields.
    /// </summary>
    public static float[] TownGoldIntervalRateList
    {
        get
        {
            var config = Get();
            if (config == null)
                return null;
            config.townGoldIntervalRateList[0] = config.TownGoldIntervalRate1;
            config.townGoldIntervalRateList[1] = config.TownGoldIntervalRate2;
            config.townGoldIntervalRateList[2] = config.TownGoldIntervalRate3;
            config.townGoldIntervalRateList[3] = config.TownGoldIntervalRate4;
            config.townGoldIntervalRateList[4] = config.TownGoldIntervalRate5;


            return config.townGoldIntervalRateList;
        }
    }
}
