using UnityEngine;

namespace Pixel2D {
	/// <summary>
	/// スタティックなオブジェクトに指定するインターフェース
	/// </summary>
	public interface IStaticable {
		/// <summary>
		/// スタティックなオブジェクトであるかを示すフラグを取得します
		/// </summary>
		bool isStatic { get; }
		
		/// <summary>
		/// 位置情報を更新します
		/// </summary>
		void UpdateGeometry(ref Matrix4x4 worldToParent, bool moved);
	}
}
