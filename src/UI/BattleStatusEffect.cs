/*
 * Shows short-lived effect prefabs over the battle screen. A world point is first turned into a
 * screen point through the main camera, or a player panel's position is looked up. The shared
 * StartEffect then instantiates the prefab under this object, writes the text into its first Text
 * child and schedules the object's destruction. Setup must run first, because StartEffect returns
 * null until the resources are set. Spawned objects are kept in a list, so any still alive are
 * destroyed along with this component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro.Battle;

namespace UI
{
    /// <summary>
    /// 特殊演出: pops an effect prefab with a short text over a stage position or over a player's
    /// panel, and removes it when its time is up.
    /// </summary>
    public class BattleStatusEffect : EngineBehaviour
    {
        // Panel positions by screen position index (0 = local player)
        public RectTransform[] PlayerPositions;
        // Shown time when the caller gives none
        public float DefaultDuration = 1.5f;

        /// <summary>
        /// Set by Setup. While it is null, every StartEffect call returns null and spawns nothing.
        /// </summary>
        private BattleResources battleResources;
        /// <summary>
        /// Effects spawned here. An entry compares equal to null once its timed Destroy has run,
        /// and such entries are pruned on the next spawn.
        /// </summary>
        private List<GameObject> effects = new List<GameObject>();

        public void Setup(BattleContext context, BattleResources resources)
        {
            battleResources = resources;
        }

        public GameObject StartEffectWorldPos(BattlePrefabs prefab, Vector3 worldPos, string text, float duration = 0.0f)
        {
            // Without a usable main camera, the world position is used unchanged as the screen
            // position.
            Vector3 screenPos = worldPos;
            if (Engine.MainCamera != null && Engine.MainCamera.Camera != null)
            {
                screenPos = Engine.MainCamera.Camera.WorldToScreenPoint(worldPos);
            }
            return StartEffect(prefab, screenPos, text, duration);
        }

        public GameObject StartEffectPlayerPos(BattlePrefabs prefab, int posIndex, string text, float duration = 0.0f)
        {
            // Falls back to this object's own position when the array is missing, the index is out
            // of range or the slot is empty. For example, index 4 with four entries uses
            // transform.position.
            Vector3 pos = transform.position;
            if (PlayerPositions != null && posIndex >= 0 && posIndex < PlayerPositions.Length && PlayerPositions[posIndex] != null)
            {
                pos = PlayerPositions[posIndex].position;
            }
            return StartEffect(prefab, pos, text, duration);
        }

        private GameObject StartEffect(BattlePrefabs prefab, Vector3 pos, string text, float duration)
        {
            // An enum value past the end of the prefab table spawns nothing and returns null.
            if (battleResources == null || battleResources.Prefabs == null || (int)prefab >= battleResources.Prefabs.Length)
            {
                return null;
            }

            GameObject obj = InstantiatePrefab(battleResources.Prefabs[(int)prefab], gameObject);
            obj.transform.position = pos;
            // The true argument lets the label be found even on an inactive child.
            Text label = obj.GetComponentInChildren<Text>(true);
            if (label != null)
            {
                label.text = text;
            }
            // Destroyed effects are pruned before the new one is added, so the list does not keep
            // growing with dead entries.
            effects.RemoveAll(e => e == null);
            effects.Add(obj);
            // A duration of 0 or less means DefaultDuration. The default argument of 0.0 therefore
            // gives 1.5 seconds.
            Destroy(obj, duration > 0.0f ? duration : DefaultDuration);
            return obj;
        }

        private void OnDestroy()
        {
            // Effects whose timers have not run out yet are destroyed here, so none outlive this
            // component.
            for (int i = 0; i < effects.Count; ++i)
            {
                if (effects[i] != null)
                {
                    Destroy(effects[i]);
                }
            }
            effects.Clear();
        }
    }
}
