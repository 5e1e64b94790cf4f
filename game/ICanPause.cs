/// <summary>
/// Declares three category values and a contract for pausing, resuming and reporting paused state.
/// </summary>
public enum EnumCategory
{
    Element,
    Spread,
    Pattern
}

internal interface ICanPause
{
    void Pause();

    void UnPause();

    bool IsPaused();
}
