/// <summary>
/// A checkpoint event waiting to be shown; none is the unset value.
/// </summary>
public enum WayPointEvents
{
	none = 0,
	NextPoint = 1,
	NextLap = 2,
}
