namespace Pixel2D {
	/// <summary>
	/// 座標のタイプ
	/// </summary>
	public enum Coordinates {
		/// <summary>
		/// Pixels is 0, so it is the default.
		/// </summary>
		Pixels,
		TexCoords,
	}
}
