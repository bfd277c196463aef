/*
 * Wraps a Unity Font for the UI. Callers register character sets with a size and style, and each
 * registration or removal re-requests every still-registered set in the font texture. The
 * textureRebuildCallback event fires only when those requests made the font rebuild its texture.
 * The material comes from the explicit field first and then from the font.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFont : MonoBehaviour {
	public Font font;
	public Material material;

	/// <summary>
	/// Opaque handle that RegisterCharacters returns and that is passed back to
	/// UnregisterCharacters.
	/// </summary>
	public abstract class RegKey
	{
		protected RegKey() {}
	}

	List<RegKeyImpl> regKeys = new List<RegKeyImpl>();
	public event Font.FontTextureRebuildCallback textureRebuildCallback;

	public Material GetMaterial()
	{
		if(material != null) {
			return material;
		}
		if(font != null) {
			return font.material;
		}
		return null;
	}

	public Texture GetTexture()
	{
		Material m = GetMaterial();
		if(m != null) {
			return m.mainTexture;
		}
		return null;
	}

	public RegKey RegisterCharacters(string characters, int size, FontStyle style)
	{
		RegKeyImpl r = new RegKeyImpl(characters, size, style);
		regKeys.Add(r);
		UpdateCharactersInFont();
		return r;
	}

	public void UnregisterCharacters(RegKey key)
	{
		regKeys.Remove(key as RegKeyImpl);
		UpdateCharactersInFont();
	}

	public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
	{
		if(font == null) {
			info = new CharacterInfo();
			return false;
		}
		return font.GetCharacterInfo(ch, out info, size, style);
	}

	/// <summary>
	/// Centres a reference glyph, ')' or else 'A', vertically in a box of the given size. For size
	/// 16 with yMax 10 and yMin -2 the glyph is 12 tall, so the result is round(10 + (16 - 12) *
	/// 0.5) = 12. Returns 0 if neither glyph is available.
	/// </summary>
	public float CalcBaseline(int size, FontStyle style)
	{
		font.RequestCharactersInTexture(")", size, style);
		CharacterInfo info;
		if(font.GetCharacterInfo(')', out info, size, style) == false) {
			font.RequestCharactersInTexture("A", size, style);
			if(font.GetCharacterInfo('A', out info, size, style) == false) {
				return 0;
			}
		}
		float max = info.vert.yMax;
		float min = info.vert.yMin;
		return Mathf.Round(max + (size - (max - min)) * 0.5f);
	}

	class RebuildChecker
	{
		public bool rebuilded = false;
		public void OnRebuildTexture() {
			rebuilded = true;
		}
	}

	void UpdateCharactersInFont()
	{
		if(font == null) {
			return;
		}
		RebuildChecker rc = new RebuildChecker();
		// Subscribing only around these requests tells whether they, rather than some other
		// caller, rebuilt the texture.
		font.textureRebuildCallback += rc.OnRebuildTexture;
		foreach(RegKeyImpl r in regKeys) {
			font.RequestCharactersInTexture(r.characters, r.size, r.style);
		}
		font.textureRebuildCallback -= rc.OnRebuildTexture;
		if(rc.rebuilded) {
			if(textureRebuildCallback != null) {
				textureRebuildCallback();
			}
		}
	}

	class RegKeyImpl : RegKey
	{
		public string characters;
		public int size;
		public FontStyle style;

		public RegKeyImpl(string characters, int size, FontStyle style) {
			this.characters = characters;
			this.size = size;
			this.style = style;
		}
	}
}
