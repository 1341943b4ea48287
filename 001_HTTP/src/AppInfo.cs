/// <summary>
/// Holds one shared static integer, Version, readable without any instance.
/// </summary>
public class AppInfo
{
        public static int Version;
}
