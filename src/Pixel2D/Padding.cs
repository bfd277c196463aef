namespace Pixel2D {
	/// <summary>
	/// Blank space around a sprite in its cell. In a Sprite each side is a fraction of the
	/// sprite's own pixel size (0.1 on a 20-pixel-wide sprite is 2 pixels).
	/// </summary>
	[System.Serializable]
	public class Padding {
		public float left;
		public float right;
		public float top;
		public float bottom;
	}
}
