/// <summary>
/// A chance that runs from Start at the base row to End higher up the world; see
/// BDifficultyManager.GetLerpedValue.
/// </summary>
public class FloatRange
{
    public float Start;
    public float End;

    public FloatRange(float _start, float _end)
    {
        Start = _start;
        End = _end;
    }
}
