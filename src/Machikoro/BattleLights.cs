/*
 * Lights the battle map from a settings table with one entry per time of day, and fades a
 * spotlight in and out. SetupLights applies the entry for the map's MapTime and switches the
 * spotlight off. StartSpotLight or StartLightOff set the state to fade up, and EndSpotLight or
 * EndLightOff set it to fade down. Update moves a shared 0–1 rate each frame and uses it to set
 * spotlight intensity and to blend the ambient light toward SpotLightAmbience. When QualityManager
 * forbids the spotlight, the state still changes but neither the lights nor the ambient light are
 * touched.
 */
using System;
using System.Linq;

using UnityEngine;

namespace Machikoro {
    /// <summary>
    /// ライトを操作するクラス
    /// </summary>
    public class BattleLights : EngineBehaviour
    {
        [Serializable]
        public struct SLightSettings {
            public Color AmbientLight;  // 環境光
            public Color LightColor;    // ライトカラー
            public Vector3 Direction;   // ライト方向
            public float Intensity;     // 強度
        }

        public Light MainLight;                 // メインライト
        public Light SpotLight;                 // スポットライト
        /// <summary>
        /// Indexed by the MapTime value cast to int, so it needs an entry for each value used.
        /// </summary>
        public SLightSettings[] LightSettings;  // ライトの設定

        private MapTime mapTime;
        public float SpotLightIntensity;    // スポットライトの強度
        public Color SpotLightAmbience;     // スポットライト時の環境光
        /// <summary>
        /// Added or subtracted once per Update call, not scaled by delta time; for example, 0.05
        /// reaches full strength in 20 frames.
        /// </summary>
        public float InterpRate;            // 補間速度
        private float currentRate;         // 補間レート

        /// <summary>
        /// 状態
        /// </summary>
        private enum State {
            None,               // 何もしてない
            SpotLightUp,        // スポットライトの強度を上げる
            SpotLightDown,      // スポットライトの強度を下げる
        }
        private State state;    // 状態

        public bool IsSpotLightActive { get { return state != State.None; } }

        private new void Awake()
        {
        }

        /// <summary>
        /// ライトの設定
        /// </summary>
        /// <param name="time">Time.</param>
        public void SetupLights( MapTime time )
        {
            mapTime = time;
            int mapTimeIndex = (int)mapTime;

            Engine.EnvController.AmbientLight = LightSettings[mapTimeIndex].AmbientLight;
            MainLight.color = LightSettings[mapTimeIndex].LightColor;
            MainLight.transform.rotation = Quaternion.Euler(LightSettings[mapTimeIndex].Direction);
            MainLight.intensity = LightSettings[mapTimeIndex].Intensity;

            SpotLight.gameObject.SetActive(false);

            MainLight.shadows = LightShadows.None;
            SpotLight.shadows = LightShadows.None;
        }

        private void Update()
        {
            if (IsSpotLightActive)
            {
                switch (state)
                {
                    case State.SpotLightUp:
                        // Fading up holds at 1 and stays active until an End call.
                        currentRate = Mathf.Min(currentRate + InterpRate, 1);
                        break;
                    case State.SpotLightDown:
                        currentRate = Mathf.Max(currentRate - InterpRate, 0);
                        if (currentRate <= 0) {
                            if (QualityManager.CanUseBattleSpotLight) {
                                SpotLight.gameObject.SetActive(false);
                            }
                            // The blend below still runs on this same pass with a rate of 0. That
                            // puts the ambient light back to the map setting before Update stops
                            // touching it.
                            state = State.None;
                        }
                        break;
                }


                if (QualityManager.CanUseBattleSpotLight) {
                    SpotLight.intensity = Mathf.Lerp(0, SpotLightIntensity, currentRate);
                    Engine.EnvController.AmbientLight = Color.Lerp(
                        LightSettings[(int)mapTime].AmbientLight,
                        SpotLightAmbience,
                        currentRate);
                }
            }
        }

        /// <summary>
        /// カードキャラクタにスポットライトをあてる
        /// </summary>
        /// <param name="target">Target.</param>
        public void StartSpotLight(Vector3 target)
        {
            if (QualityManager.CanUseBattleSpotLight) {
                SpotLight.gameObject.SetActive(true);

                Transform trans = SpotLight.transform;
                Vector3 forward = trans.localRotation * new Vector3(0f, 0f, 1f);
                // とりあえずはある程度対象から離れているベクトルで
                SpotLight.transform.localPosition = target - forward * 50f;
                SpotLight.intensity = 0f;
            }
            currentRate = 0f;

            state = State.SpotLightUp;
        }

        /// <summary>
        /// スポットライト終了
        /// </summary>
        public void EndSpotLight()
        {
            state = State.SpotLightDown;
        }
		
		/// <summary>
		/// ライトを消す
		/// </summary>
		public void StartLightOff()
		{
            // Same fade as StartSpotLight without activating the spotlight object, so only the
            // ambient shift shows.
            currentRate = 0f;
            state = State.SpotLightUp;
		}
		
		/// <summary>
		/// ライトを戻す
		/// </summary>
		public void EndLightOff()
		{
            state = State.SpotLightDown;
		}
	}
}
