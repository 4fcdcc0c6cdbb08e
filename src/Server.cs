/// <summary>
/// Server targets: Unknown is -1, six Dev slots 0–5, Staging 6, Production 7.
/// </summary>
public enum Server
{
	Unknown = -1,
	Dev01 = 0,
	Dev02 = 1,
	Dev03 = 2,
	Dev04 = 3,
	Dev05 = 4,
	Dev06 = 5,

	Staging = 6,

	Production = 7,

}
