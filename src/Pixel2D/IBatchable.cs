using UnityEngine;

namespace Pixel2D {
	/// <summary>
	/// バッチ処理が可能なオブジェクトに指定するインターフェース
	/// </summary>
	public interface IBatchable {
		/// <summary>
		/// 同じマテリアルのオブジェクトをまとめた MeshBatch の Geometry の子であることを示すフラグを取得します
		/// </summary>
		bool isBatch { get; set; }
		
		/// <summary>
		/// 位置情報を更新します
		/// </summary>
		void UpdateGeometry(ref Matrix4x4 worldToParent, bool moved);
	}
}
