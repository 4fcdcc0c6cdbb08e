using UnityEngine;

namespace Mk.View
{
    /// <summary>
    /// Lights the town by the hour of the town clock (TownTimeManager): day light from DayStart,
    /// evening light from EveningStart until DayStart of the next day, with the night star effect
    /// shown only in the evening.
    /// </summary>
    public class TownLight : EngineBehaviour
    {
        public int DayStart = 6;
        public int EveningStart = 18;

        public Light SunLight;
        public Color DayColor = new Color(1.0f, 1.0f, 1.0f);
        public Color EveningColor = new Color(0.5f, 0.5f, 0.75f);
        public float DayIntensity = 1.0f;
        public float EveningIntensity = 0.6f;

        public bool IsEvening { get; private set; }

        private GameObject nightStarEffect = null;
        private bool isEnabled = false;

        public void SetNightStarEffect(GameObject effect)
        {
            nightStarEffect = effect;
            UpdateNightStarEffect();
        }

        public void SetEnabled(bool enabled)
        {
            isEnabled = enabled;
            if (isEnabled)
            {
                UpdateLight(true);
            }
        }

        void Update()
        {
            if (!isEnabled)
            {
                return;
            }
            UpdateLight(false);
        }

        void UpdateLight(bool force)
        {
            TownTimeManager timeManager = (Engine.EnvController != null) ? Engine.EnvController.TownTimeManager : null;
            if (timeManager == null)
            {
                return;
            }

            // The same hours as the town clock: evening wraps past midnight until DayStart.
            int hour = timeManager.CurrentHour;
            bool evening = (EveningStart <= hour || DayStart > hour);
            if (!force && !timeManager.ResetLightReq && evening == IsEvening)
            {
                return;
            }
            timeManager.ResetLightReq = false;
            IsEvening = evening;

            if (SunLight != null)
            {
                SunLight.color = evening ? EveningColor : DayColor;
                SunLight.intensity = evening ? EveningIntensity : DayIntensity;
            }
            UpdateNightStarEffect();
        }

        void UpdateNightStarEffect()
        {
            if (nightStarEffect != null)
            {
                nightStarEffect.SetActive(IsEvening);
            }
        }
    }
}
