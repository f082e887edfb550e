/// <summary>
/// アセットのURLに付けるOSの値。BeatAPI.OSIDと同じ。
/// </summary>
public enum BeatOs
{
	IOS = BeatAPI.OSID
}
