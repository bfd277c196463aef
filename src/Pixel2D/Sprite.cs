using UnityEngine;

namespace Pixel2D {
	/// <summary>
	/// One named picture of an atlas. outer is its rectangle in the atlas's coordinates: pixels
	/// counted from the texture's top-left corner, or texture coordinates (0..1, y up).
	/// </summary>
	[System.Serializable]
	public class Sprite {
		public string	name;
		public Rect		outer;
		public Padding	padding = new Padding();
	}
}
