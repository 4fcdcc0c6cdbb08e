/*
 * Object categories for blend modes, with Unknown as the zero default.
 */
using UnityEngine;

namespace BlendModes {
	public enum ObjectType {
		Unknown,
		UIDefault,
		UIDefaultFont,
		SpriteDefault,
		MeshDefault,
		ParticleDefault
	}
}
