/// <summary>
/// Shape of the chunk tree for one difficulty level, read by ChunkGenerator.
/// </summary>
public class DifficultyGeneration
{
    /// <summary>
    /// Extra blocks stacked on each column's line point, inclusive on both ends.
    /// </summary>
    public int MinAddHeight, MaxAddHeight;

    /// <summary>
    /// Rows climbed per column of a chunk.
    /// </summary>
    public float MinSlope, MaxSlope;

    public int MinRowsBeforeFork, MaxRowsBeforeFork;

    /// <summary>
    /// Depth of the chunk tree; each level forks every chunk into two.
    /// </summary>
    public int Forks;
}
