/// <summary>
/// State save format versions. A save starts with the version it was written with, and readers
/// skip or default fields added after that version (StateReader.ReadAfterVersion).
/// </summary>
public static class StateSaveVersions
{
    public const int VERSION_1011_ASK_FOR_RATING = 1011;
    public const int VERSION_1016_FACEBOOK_CONNECT_REWORK = 1016;

    /// <summary>
    /// Version written by this build; it is the newest version any reader checks for (1255, the
    /// fishing reveal flags and notification permissions), so every block of the format is read.
    /// </summary>
    public const int CURRENT = 1255;
}
