using System;

/// <summary>
/// Score of the current run. The score is the number of rows climbed above the highest row
/// reached before, so dropping down and climbing back earns nothing until the player is higher
/// than ever.
/// </summary>
public static class ScoreManager
{
	private static uint highestRow;

	public static uint CurrentScore { get; private set; }
	public static uint BestScore { get; set; }

	/// <summary>
	/// Rows the player is below the highest row reached; rows climbed pay these back before the
	/// score rises again. A world change sets it to 0, since the player starts that world on top.
	/// </summary>
	public static int MovesDownCount { get; set; }

	/// <summary>
	/// Highest grid row the player has been in. The player's own row counts too, because a
	/// world change lifts the player without any row change being reported.
	/// </summary>
	public static uint HighestRow
	{
		get { return Player.PlayerBlock != null ? Math.Max(highestRow, Player.PlayerBlock.y) : highestRow; }
	}

	/// <summary>
	/// Takes the rows the player climbed (negative when it dropped). For example, after a drop of
	/// 2 a climb of 3 adds 1 to the score.
	/// </summary>
	public static void OnRowChange(int _rowDelta)
	{
		int climbed = _rowDelta - MovesDownCount;
		MovesDownCount = Math.Max(0, -climbed);

		if (climbed > 0)
		{
			CurrentScore += (uint)climbed;
			highestRow += (uint)climbed;
		}
		highestRow = HighestRow;
	}

	public static void Reset()
	{
		CurrentScore = 0;
		highestRow = 0;
		MovesDownCount = 0;
	}
}
