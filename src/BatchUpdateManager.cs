/*
 * Gives registered components and buttons their per-frame work from this one object's Update,
 * instead of each running its own Update. Each kind lives in a fixed-size array that Register
 * fills at a free slot and grows in steps of 128 when full. Slots are cleared, never compacted, so
 * indices stay put and later registrations reuse the holes. Each frame, Update calls BatchUpdate
 * on live entries whose GameObject is active in the hierarchy and nulls out entries Unity has
 * destroyed; a scene load runs the same clearing without updating.
 */
using UnityEngine;

/// <summary>
/// 通常のUpdateに使用することになる大量のバッチ更新対象を一括で更新するクラス
/// EngineBehaviourで共通処理化していたものまたはModelManagerにて延々と呼ばれていたMonoBehaviorをベースとしたクラスでは
/// 通常片っ端からスクリプトバトルを引き起こす。
/// よってアプリケーションにとってVector Updateの必要性がないクラスに関しては
/// Unityの仕様の範囲で最も効率の良い、ManagerDuに１回だけのUpdate処理で
/// ライフサイクルを完結させるためのクラス
/// 従来通りのシーン・プレハブからStateをアタッチして自由に再利用するか
/// Staticとしてレイアウト用途も使えるならばViewManagerから
/// Model必要ならばModelManagerからバインドを行うが
/// そういった汎用的なことが行われると本クラスで一括更新した恩恵がなくなるので厳正に判断を行うこと
/// 特にModelManager(現在はApplicationModelManager下に存在）はマスターデータやWebAPIデータの保存の他
/// 本来一時的な存在のはずのバトルパラメータ等を保存する場所としても利用されているので
/// 特に無駄なバトル回避の恩恵が受けやすいと思う。
/// Updateは使わずRegister(this)でリストに追加
/// Unregister(this)でリスト削除のようになる
/// </summary>
public class BatchUpdateManager : EngineSingleton<BatchUpdateManager> {

	private const int defaultComponentElems = 32;
	private const int componentElemAdd = 128;

	EngineBehaviour[] targetComponents = new EngineBehaviour[defaultComponentElems];

	private const int defaultButtonElems = 128;
	private const int buttonElemAdd = 128;
	UI.ButtonBase[] targetButtons = new UI.ButtonBase[defaultButtonElems];

	/// <summary>
	/// Takes the first null slot; this overload does not look for an existing entry, so a component
	/// registered twice takes two slots and gets BatchUpdate twice per frame.
	/// </summary>
	public static void Register(EngineBehaviour component) {
		EngineBehaviour[] targets = BatchUpdateManager.Instance.targetComponents;
		for (int i = 0 ; i < targets.Length ; i++ ) {
			if( targets[i] == null ) {
				targets[i] = component;
				return;
			}//end if( targets[i] == null )
		}//end for

		// ここまで実行されているということは見つからなかったので拡張を行い、末尾に追加する。
	
		int current = BatchUpdateManager.Instance.targetComponents.Length;
		// Resize copies into a new array and stores it back in the field; with the default 32
		// slots full, the array becomes 160 long and the component lands at index 32.
		System.Array.Resize<EngineBehaviour>(ref BatchUpdateManager.Instance.targetComponents , (current + BatchUpdateManager.componentElemAdd  ) );
		BatchUpdateManager.Instance.targetComponents[current] = component;
	}//end Register

	public static void Unregister(EngineBehaviour component) {
		// Checks IsInstanced rather than touching Instance, because the Instance getter would
		// create a new manager if none exists.
		if (BatchUpdateManager.IsInstanced == false) {
			//アプリケーション終端時にnullを返す可能性がある。
			return;
		}

		EngineBehaviour[] targets = BatchUpdateManager.Instance.targetComponents;
		for (int i = 0 ; i < targets.Length ; i++ ) {
			if( targets[i] != null &&  targets[i] == component ) {
				targets[i] = null;
				return;
			}//end if( targets[i] == null )
		}//end for
	}//end Unregister


	public static void Register(UI.ButtonBase button) {

		button.BatchRegistered = true;

		UI.ButtonBase[] targets = BatchUpdateManager.Instance.targetButtons;

		//重複登録のスキップと同時に再利用箇所を検索
		int indexo = -1;
		// One pass both returns early for a button already present and records a free slot; since
		// every null overwrites indexo, the last free slot wins, so holes at 3 and 10 put the
		// button at 10.
		for (int i = 0 ; i < targets.Length ; i++ ) {
			if( targets[i] == button) {
				//重複登録してる
				return;
			}//end if( targets[i] == button)

			if (targets[i] == null) {
				indexo = i;
			}//end if(targets[i] == null)
		}//end for

		//再利用箇所が見つか・・
		if (indexo >= 0 ) {
			targets[indexo] = button;
			return;
		}


		// ここまで実行されているということは見つからなかったので拡張を行い、末尾に追加する。

		int current = BatchUpdateManager.Instance.targetButtons.Length;
		System.Array.Resize<UI.ButtonBase>(ref BatchUpdateManager.Instance.targetButtons, (current + BatchUpdateManager.buttonElemAdd  ) );
		BatchUpdateManager.Instance.targetButtons[current] = button;

	}//end Register

	private void Update() {
		for (int i = 0 ; i < this.targetComponents.Length ; i++ ) {
			EngineBehaviour component =  this.targetComponents[i] ;
			
			// ReferenceEquals skips truly empty slots, and Unity's overloaded == then catches
			// entries whose object was destroyed so the slot can be freed.
			if( !object.ReferenceEquals ( component , null) ) {
				
				if (component == null) {
					this.targetComponents[i] = null;
				} else {
					if (component.CachedGameObject.activeInHierarchy )
					{
						component.BatchUpdate();
					}
				}//end if( component == null ) else
			}
		}//end for
		for (int i = 0 ; i < this.targetButtons.Length ; i++ ) {
			UI.ButtonBase button =  this.targetButtons[i] ;
			
			if( !object.ReferenceEquals ( button , null) ) {
				
				if (button == null) {
					this.targetButtons[i] = null;
				} else {
					if (button.CachedGameObject.activeInHierarchy )
					{
						button.BatchUpdate();
					}
				}//end if( button == null ) else
			}
		}//end for

	}//end Update

	private void OnLevelWasLoaded() {
		//Unityの機能によってシーン変更したらNULLチェックを動的に行って見えてるクリーンナップを行う。

		for (int i = 0 ; i < this.targetComponents.Length ; i++ ) {
			EngineBehaviour component =  this.targetComponents[i] ;
			if( !object.ReferenceEquals ( component , null) ) {
				if (component == null) {
					this.targetComponents[i] = null;
				}
			}
		}//end for
		for (int i = 0 ; i < this.targetButtons.Length ; i++ ) {
			UI.ButtonBase button =  this.targetButtons[i] ;
			if( !object.ReferenceEquals ( button , null) ) {
				if (button == null) {
					this.targetButtons[i] = null;
				}
			}
		}//end for

	}
}
