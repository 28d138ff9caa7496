using Album;
using Utilities;

namespace Core.Uninstaller
{
    /// <summary>
    /// The uninstaller: Setup.exe started under the file name of the setting "uninstaller".
    /// </summary>
    public static class UninstallApp
    {
        public static Configuration Config { get; set; }

        public static void Start(AlbumWindow wnd)
        {
            wnd.Open(new UnBeginPage(new UninstallPage()));
        }
    }
}
