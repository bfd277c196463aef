using UnityEngine;
using System.Collections;

/// <summary>
/// Builds level group id from the group text at that index, a LevelGroupGenerator text of
/// "distance | road0 | road1 | road2" rows. The group comes back hidden, for the caller to show.
/// </summary>
public class LevelGroupFactory : UnityFactory<LevelGroupFactory>
{
	public TextAsset[] groups;

	LevelGroupGenerator generator;

	/// <summary>
	/// id is not range-checked, so an id outside the groups array throws.
	/// </summary>
	public static GameObject Create(int id, Vector3 position, Quaternion rotation)
	{
		EnsureLoad();
		return instance.DoCreate(id, position, rotation);
	}

	GameObject DoCreate(int id, Vector3 position, Quaternion rotation)
	{
		if (generator == null) {
			generator = new LevelGroupGenerator();
		}

		GameObject go = generator.GenerateFromString(groups[id].text);
		go.name = "LevelGroup" + id;
		go.SetActive(false);

		Transform trans = go.transform;
		trans.position = position;
		trans.rotation = rotation;
		return go;
	}

	/// <summary>
	/// Builds and destroys each group in turn, waiting interval seconds between them.
	/// </summary>
	public static IEnumerator Prewarm(float interval)
	{
		EnsureLoad();
		for (int i = 0; i < instance.groups.Length; i++) {
			GameObject go = Create(i, Vector3.zero, Quaternion.identity);
			UnityEngine.Object.Destroy(go);
			yield return new WaitForSeconds(interval);
		}
	}
}
