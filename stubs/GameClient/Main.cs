// Stand-in for the game client, Main.exe: it does not play. When started it appends one line to
// Main.log in its working directory with the settings that the installer and the launcher write
// for the game under the current user's registry.
using System;
using System.IO;
using Microsoft.Win32;

static class GameClient
{
    static void Main()
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Webzen\Mu\Config"))
        {
            string line = "";
            foreach (string name in new[] { "Resolution", "WindowMode", "LangSelection" }) line += name + "=" + (key == null ? null : key.GetValue(name)) + " ";
            File.AppendAllText("Main.log", line.TrimEnd() + Environment.NewLine);
        }
    }
}
