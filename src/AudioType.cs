/// <summary>
/// The two audio channels, muted separately. Declared in the global namespace so it wins over
/// UnityEngine.AudioType in files that use UnityEngine.
/// </summary>
public enum AudioType
{
    Sfx,
    Music,
}
