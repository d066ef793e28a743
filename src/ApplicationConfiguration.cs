/*
 * Sets process-wide WinForms visual styles, GDI text rendering and system-aware DPI before any
 * window exists.
 */
using System.Windows.Forms;

internal static class ApplicationConfiguration
{
    /// <summary>Initialize the application to run.</summary>
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
    }
}
