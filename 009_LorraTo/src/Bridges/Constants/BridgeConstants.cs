/*
 * Holds a shared folder name, "Transforms", as a compile-time constant.
 */
namespace LorraTo.Bridges.Constants {
	class BridgeConstants {
		public const string TransformFolder = "Transforms";
	}
}
