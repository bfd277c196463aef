using System.Collections.Generic;
using UnityEngine;
using Pixel2D;

/// <summary>
/// One texture (through its material) and the named sprite rectangles on it. Extensions such as
/// number atlases are UIExtension components on this object or its children, found by the name of
/// their GameObject.
/// </summary>
[AddComponentMenu("Pixel2D/Atlas")]
public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material mMaterial;
	[SerializeField] Coordinates mCoordinates = Coordinates.Pixels;
	[SerializeField] List<Pixel2D.Sprite> mSprites = new List<Pixel2D.Sprite>();
	// The material's shader is lit, so widgets drawn with this atlas carry normals.
	[SerializeField] bool mNeedNormals;

	public Material material
	{
		get { return mMaterial; }
	}

	public Texture texture
	{
		get { return mMaterial != null ? mMaterial.mainTexture : null; }
	}

	/// <summary>
	/// Size of the texture in pixels, 0 without a texture.
	/// </summary>
	public int width
	{
		get
		{
			Texture t = texture;
			return t != null ? t.width : 0;
		}
	}

	public int height
	{
		get
		{
			Texture t = texture;
			return t != null ? t.height : 0;
		}
	}

	public Coordinates coordinates
	{
		get { return mCoordinates; }
	}

	public List<Pixel2D.Sprite> sprites
	{
		get { return mSprites; }
	}

	public bool needNormals
	{
		get { return mNeedNormals; }
	}

	/// <summary>
	/// The first sprite with that name, or null.
	/// </summary>
	public Pixel2D.Sprite GetSprite(string name)
	{
		foreach (Pixel2D.Sprite s in mSprites)
		{
			if (s != null && s.name == name)
			{
				return s;
			}
		}
		return null;
	}

	/// <summary>
	/// The extension whose GameObject has that name, searched on this object and below (inactive
	/// ones included, as an atlas asset itself is never active), or null.
	/// </summary>
	public UIExtension GetExtension(string name)
	{
		foreach (UIExtension e in GetComponentsInChildren<UIExtension>(true))
		{
			if (e.name == name)
			{
				return e;
			}
		}
		return null;
	}
}
