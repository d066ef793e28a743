// Stand-in: Application.SetHighDpiMode and HighDpiMode exist only in the Windows Forms of
// .NET Core 3.0 and later, not in .NET Framework 4.8 nor in Mono. Mono on X11 has no process
// DPI mode to set, so this sets nothing and reports that nothing was set.
namespace System.Windows.Forms;

internal enum HighDpiMode
{
    SystemAware,
}

internal static class HighDpiModeExtensions
{
    extension(Application)
    {
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }
}
