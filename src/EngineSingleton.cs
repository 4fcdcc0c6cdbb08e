/*
 * Gives each component type T one shared instance, created on first access to Instance. The cached
 * static is used if set; otherwise the scene is searched, then a prefab from EngineConfig is
 * instantiated, and last an empty GameObject gets the component. The result is kept across scene
 * loads. Each T has its own static field, since every closed generic type has separate statics.
 */
using UnityEngine;


/// <summary>
/// <para>Javaで言う所のシングルトンクラス（単一性クラス）の .NET 版</para>
/// <para>これにより単一インスタンスとしての動作が保障されます</para>
/// </summary>
public class EngineSingleton <T> : EngineBehaviour where T : EngineBehaviour {

	// 単一インスタンス参照用変数
	private static  T	instance = null;

	/// <summary>
	/// 単一インスタンスが作成済みか。
	/// ※インスタンスが存在しない場合内部でシングルトンインスタンスの生成は行われない
	/// </summary>
	public static bool IsInstanced {
		get {
			return instance != null ? true : false;
		}
	}
	
	/// <summary>
	/// 単一インスタンスへのアクセサ
	/// </summary>
	public static T Instance {
		get {
			// インスタンスが生成済みかどうかの判定
			if( instance == null) {
		
				// シーン上からインスタンスを検索しながら、アッタッチされている
				// GameObjectからインスタンスを取得する
				instance = FindObjectOfType(typeof(T))as T ;
							
				if (instance == null) {
					// シーン上にインスタンスが存在しない場合は生成を行う
					
					// 自動生成する処理があるのであれば取得する。

					GameObject prefab = EngineConfig.GetSingletonPrefab(typeof(T));
					if(prefab != null)
					{
						GameObject obj = InstantiatePrefab(prefab);
						instance = obj.GetComponent<T> ();
					}


				}
				if (instance == null) {
										
					// 生成するプレハブが指定されていない場合には新たにゲームオブジェクトを作成してアクティブにする
					GameObject obj = new GameObject();
					instance = obj.AddComponent<T>();
					obj.name = typeof(T).ToString();
				}

				if( instance != null ) {
					// DontDestroyOnLoadオブジェクト化
					SetDontDestroyOnLoad(instance.gameObject);
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// 単一インスタンスを生成
	/// </summary>
	/// <remarks>
	/// 実装上はインスタンスにアクセスするだけであるため、Instanceの内容と同じ。
	/// </remarks>
	public static T CreateInstance() {
		return Instance;
	}

	/// <summary>
	/// 単一インスタンスを破棄
	/// </summary>
	public static void DestroyInstance(){
		if (instance == null) {
			return;
		}
		Destroy(instance.gameObject);
		// Clearing the cache means the next Instance access searches for or creates a fresh
		// instance.
		instance = null;
	}
}
