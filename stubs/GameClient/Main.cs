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
            object resolution = key == null ? null : key.GetValue("Resolution"), window = key == null ? null : key.GetValue("WindowMode"), language = key == null ? null : key.GetValue("LangSelection");
            File.AppendAllText("Main.log", "Resolution=" + resolution + " WindowMode=" + window + " LangSelection=" + language + Environment.NewLine);
        }
    }
}
