using UnityEngine;

namespace BlendModes {
	public enum RenderMode {
		/// <summary>
		/// Every object that uses a custom material will render a grab pass before drawing
		/// </summary>
		Grab,
		/// <summary>
		/// Only a single grab will be rendered for the whole scene, then shared by all objects to cut down on performance
		/// </summary>
		UnifiedGrab,
		/// <summary>
		/// Framebuffer is 2, after Grab at 0 and UnifiedGrab at 1.
		/// </summary>
		Framebuffer
	}
}
