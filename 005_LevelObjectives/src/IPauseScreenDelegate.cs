/// <summary>
/// What the pause screen asks of whoever paused the game when it closes.
/// </summary>
public interface IPauseScreenDelegate
{
	void ExitGame();
	void ResumeGame();
}
