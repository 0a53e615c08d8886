/*
 * On startup, registers a per-user association for the .incy extension in the current user's
 * registry classes, then tells the shell that associations changed. The extension is mapped to a
 * program identifier. Both get an icon taken from the running executable. An open verb passes the
 * opened file's path to that executable. Nothing is written off Windows or when no executable path
 * is found, and any exception stops the remaining writes without being reported.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

namespace Lornerio.Consumer;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        // Passing true rewrites the open command on every launch, so it follows the executable if
        // it has moved.
        FileAssociationHelper.RegisterIncyExtension(setOpenCommand: true);
        base.OnStartup(e);
    }
}

internal static class FileAssociationHelper
{
    private const string Extension = ".incy";
    private const string ProgId = "Lantenia.Archive";
    private const string FileDescription = "Lantenia Archive";
    private const string ContentType = "application/x-lantenia-archive";

    [DllImport("shell32.dll", SetLastError = false)]
    private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

    public static void RegisterIncyExtension(bool setOpenCommand)
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        try
        {
            // Environment.ProcessPath can be null, so the main module's file name is the fallback.
            var exePath = Environment.ProcessPath ?? Process.GetCurrentProcess().MainModule?.FileName;
            if (string.IsNullOrWhiteSpace(exePath))
            {
                return;
            }

            // Index 0 picks the executable's first icon resource. The quotes keep a path with
            // spaces intact.
            var iconPath = $"\"{exePath}\",0";

            // Keys under HKCU\Software\Classes apply to the current user only and need no
            // administrator rights. CreateSubKey opens existing keys, so repeated runs overwrite
            // the same values.
            using (var extKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{Extension}"))
            {
                extKey?.SetValue(string.Empty, ProgId);
                extKey?.SetValue("Content Type", ContentType);
                extKey?.SetValue("PerceivedType", "compressed");
            }

            using (var openWithKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{Extension}\OpenWithProgids"))
            {
                // This value holds no data; its name alone lists the identifier among the
                // extension's Open With choices.
                openWithKey?.SetValue(ProgId, Array.Empty<byte>(), Microsoft.Win32.RegistryValueKind.None);
            }

            using (var iconKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{Extension}\DefaultIcon"))
            {
                iconKey?.SetValue(string.Empty, iconPath);
            }

            using (var progKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{ProgId}"))
            {
                progKey?.SetValue(string.Empty, FileDescription);
                progKey?.SetValue("FriendlyTypeName", FileDescription);
            }

            using (var progIconKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{ProgId}\DefaultIcon"))
            {
                progIconKey?.SetValue(string.Empty, iconPath);
            }

            using (var shellKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{ProgId}\shell"))
            {
                shellKey?.SetValue(string.Empty, "open");
            }

            using (var openKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{ProgId}\shell\open"))
            {
                openKey?.SetValue(string.Empty, "Open with Lantenia Files");
            }

            if (setOpenCommand)
            {
                using var commandKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey($@"Software\Classes\{ProgId}\shell\open\command");
                // The shell replaces %1 with the opened file's path, and quoting both parts
                // survives spaces.
                commandKey?.SetValue(string.Empty, $"\"{exePath}\" \"%1\"");
            }

            // This notification makes Explorer drop cached icons and associations.
            RefreshExplorerIcons();
        }
        catch
        {
            // Silent fail: best-effort extension association.
        }
    }

    private static void RefreshExplorerIcons()
    {
        // SHCNE_ASSOCCHANGED = 0x08000000, SHCNF_IDLIST = 0x00000000
        SHChangeNotify(0x08000000, 0x00000000, IntPtr.Zero, IntPtr.Zero);
    }
}
