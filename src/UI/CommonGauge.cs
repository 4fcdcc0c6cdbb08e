/*
 * Shows a gauge by clamping the rate to 0..1 and using it as the horizontal scale, so 1.5 becomes
 * full width.
 */
using UnityEngine;

namespace UI
{
	public class CommonGauge : EngineBehaviour
	{
		public void SetGaugeRate(float rate)
		{
			rate = Mathf.Clamp( rate, 0.0f, 1.0f );
			RectTransform rect = GetComponent<RectTransform>();
			if( rect != null )
			{
				rect.localScale = new Vector3( rate, rect.localScale.y, rect.localScale.z );
			}
		}
	}
}
