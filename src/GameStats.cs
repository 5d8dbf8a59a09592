/// <summary>
/// The game's state: the menu, a race running, and the two result screens.
/// </summary>
public enum GameStats
{
	starting = 0,
	going = 1,
	win = 2,
	lose = 3,
}
