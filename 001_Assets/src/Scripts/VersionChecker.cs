/// <summary>
/// Pairs a version string with its release notes text.
/// </summary>
public struct VersionDetails
{
    public string Version;
    public string ReleaseNotes;
}
