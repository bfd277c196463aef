/// <summary>
/// Play category of a sound. Free is 0, the default.
/// </summary>
public enum AudioType {
	Free,
	Background,
	Effect,
	Voice,
}
