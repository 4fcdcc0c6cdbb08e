/*
 * Saves the battle state as three JSON files through SaveDataManager (settings, command history
 * and model) and reads them back into a BattleResume. Setup deletes the files left from an earlier
 * battle. Each part is then saved on its own or all together through SaveAllData. LoadBattleResume
 * reads whichever files exist and leaves missing parts null. It returns null only when a file that
 * exists cannot be read or parsed. The private save helpers return false on null input or a failed
 * write, and the public wrappers ignore that result.
 */
using UnityEngine;
using System;

using LitJson;

using Machikoro.Battle;

/// <summary>
/// バトル中断データ管理のシングルトンクラス
/// </summary>
public class BattleResumeDataManager : EngineSingleton<BattleResumeDataManager>
{
    /// <summary>
    /// Base names that are always paired with FILE_EXTENTION when calling SaveDataManager. Each
    /// part of the battle state has its own file, so one part can be rewritten without touching the
    /// others.
    /// </summary>
    private readonly string SETTING_FILE_NAME       = "BattleSettings";
    private readonly string COMMAND_FILE_NAME       = "BattleCommands";
    private readonly string MODEL_FILE_NAME         = "BattleModel";
    private readonly string MULTI_BATTLE_RESUME_FILE_NAME = "MultiBattleResume";
    private readonly string FILE_EXTENTION = ".dat";

    #region インスタンス
    /// <summary>
    /// Always true, so the early returns in the public Save methods never run.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// バトルリジュームデータを返します。
    /// 不正なデータである場合、nullを返します。
    /// </summary>
    public BattleResume LoadBattleResume()
    {
        // Settings is read back here along with the other parts when the settings file exists.
        BattleSettings settings         = null;
        BattleCommand[] comamnds        = null;
        BattleModel model               = null;
        
        // The try covers both reading and JsonMapper parsing, so malformed JSON in any file
        // discards the whole resume instead of returning a partial one.
        try
        {
            // A missing file is not an error. For example, with only the settings file present,
            // the result has Settings filled and Commands and Model left null.
            if (ExistSettingFile())
            {
                string json;
                // A file that exists but fails to load aborts the whole load with null.
                if (!SaveDataManager.LoadString(out json, SETTING_FILE_NAME, FILE_EXTENTION))
                {
                    return null;
                }

                settings = JsonMapper.ToObject<BattleSettings>(json);
            }

            if (ExistCommandFile())
            {
                string json;
                if (!SaveDataManager.LoadString(out json, COMMAND_FILE_NAME, FILE_EXTENTION))
                {
                    return null;
                }

                // Read as an array to match saveBattleCommands, which writes CommandHistory as an
                // array.
                comamnds = JsonMapper.ToObject<BattleCommand[]>(json);
            }

            if (ExistModelFile())
            {
                string json;
                if (!SaveDataManager.LoadString(out json, MODEL_FILE_NAME, FILE_EXTENTION))
                {
                    return null;
                }

                model = JsonMapper.ToObject<BattleModel>(json);
            }
        }
        catch (Exception)
        {
            return null;
        }

        // The result is still a non-null object when no file exists at all, with all three parts
        // null. Callers must check the parts, not just the result.
        BattleResume result = new BattleResume()
        {
            Settings = settings,
            Commands = comamnds,
            Model = model,
        };
        
        return result;
    }
    #endregion

    #region セーブ
    /// <summary>
    /// 現在の戦闘のバトルリジュームファイルのセットアップ処理を行います。
    /// </summary>
    public void Setup()
    {
        // 開始時のファイル削除処理はセットアップ前に行う。
        ClearAllSaveData();
    }

    #region BattleSettings
    /// <summary>
    /// バトル設定ファイルが存在しているか。
    /// </summary>
    public bool ExistSettingFile()
    {
        return (SaveDataManager.ExistFile(SETTING_FILE_NAME, FILE_EXTENTION) == true);
    }

    /// <summary>
    /// バトル設定をセーブします。
    /// </summary>
    public void SaveBattleSetting(BattleSettings settings)
    {
        if (!IsEnabled)
        {
            return;
        }

        // The false result from a null argument or a failed write is dropped here, and nothing is
        // reported.
        if (!saveBattleSetting(settings))
        {
        }
    }

    private bool saveBattleSetting(BattleSettings settings)
    {
        // A null argument writes nothing, so any settings file saved earlier stays on disk
        // unchanged.
        if (settings == null)
        {
            return false;
        }

        string json = JsonMapper.ToJson(settings);

        return SaveDataManager.SaveString(json, SETTING_FILE_NAME, FILE_EXTENTION);
    }
    #endregion
    #region BattleModel
    /// <summary>
    /// バトル固有データの存在チェック。
    /// </summary>
    public bool ExistModelFile()
    {

        return (SaveDataManager.ExistFile(MODEL_FILE_NAME, FILE_EXTENTION) == true);
    }

    /// <summary>
    /// バトルモデルをセーブします。
    /// </summary>
    public void SaveBattleModel(BattleContext context)
    {
        if (!IsEnabled)
        {
            return;
        }

        if (!saveBattleModel(context))
        {
        }
    }
    
    /// <summary>
    /// バトルモデルをJSONにしてセーブします。
    /// </summary>
    private bool saveBattleModel(BattleContext context)
    {
        if (context == null)
        {
            return false;
        }

        // Both the context and its Model must be non-null, otherwise the model file is left as it
        // was.
        if (context.Model == null)
        {
            return false;
        }

        string json = JsonMapper.ToJson(context.Model);

        return SaveDataManager.SaveString(json, MODEL_FILE_NAME, FILE_EXTENTION);
    }
    #endregion
    #region BattleCommands
    /// <summary>
    /// バトルコマンドデータの存在チェック。
    /// </summary>
    public bool ExistCommandFile()
    {
        return (SaveDataManager.ExistFile(COMMAND_FILE_NAME, FILE_EXTENTION) == true);
    }

    /// <summary>
    /// バトルコマンドをセーブします。
    /// </summary>
    public void SaveBattleCommands(BattleContext battleContext)
    {
        if (!IsEnabled)
        {
            return;
        }

        if (!saveBattleCommands(battleContext))
        {
        }
    }

    private bool saveBattleCommands(BattleContext battleContext)
    {
        if (battleContext == null)
        {
            return false;
        }

        if (battleContext.CommandHistory == null)
        {
            return false;
        }

        // The history is copied to an array so it serializes as a JSON array, which is the shape
        // LoadBattleResume parses back as BattleCommand[].
        BattleCommand[] arrCmds = battleContext.CommandHistory.ToArray();

        string json = JsonMapper.ToJson(arrCmds);

        return SaveDataManager.SaveString(json, COMMAND_FILE_NAME, FILE_EXTENTION);
    }
    #endregion

    /// <summary>
    /// 全てのバトルセーブデータを削除します。
    /// </summary>
    public void ClearAllSaveData()
    {
        // Each file is deleted only after an existence check, so calling this with no save data
        // present does nothing.
        if (ExistSettingFile())
        {
            SaveDataManager.DeleteFile(SETTING_FILE_NAME, FILE_EXTENTION);
        }

        if (ExistCommandFile())
        {
            SaveDataManager.DeleteFile(COMMAND_FILE_NAME, FILE_EXTENTION);
        }

        if (ExistModelFile())
        {
            SaveDataManager.DeleteFile(MODEL_FILE_NAME, FILE_EXTENTION);
        }
    }

    /// <summary>
    /// 全てのバトルセーブデータを保存します。
    /// </summary>
    public void SaveAllData(BattleContext battleContext)
    {
        // Requires a non-null battleContext, because Settings is read before any null check. This
        // method also skips the IsEnabled guard used by the single-part saves.
        saveBattleSetting(battleContext.Settings);
        saveBattleModel(battleContext);
        saveBattleCommands(battleContext);
    }

    #endregion
}
