/// <summary>
/// Sales channel. None is 0, the default when unset.
/// </summary>
public enum ChannelID {
	None,
	MobileBase,
	MobileMM,
	Telecom,
}
