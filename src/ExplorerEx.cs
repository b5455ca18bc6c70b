/*
 * Opens a path in the system file browser: Windows platforms go through explorer.exe, Linux
 * through xdg-open, macOS through the open command, and other platforms do nothing. An existing
 * folder is opened to show its contents, and anything else is shown selected in its parent folder
 * (xdg-open cannot select, so it opens that parent folder). A Win32Exception from starting the
 * process is caught and ignored.
 */
using System.IO;
using UnityEngine;

namespace Architecture
{
    public class ExplorerEx
    {
        public static void OpenInExplorer(string path)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    OpenInWinFileBrowser(path);
                    return;
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    OpenInLinuxFileBrowser(path);
                    return;
            }

            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                OpenInMacFileBrowser(path);
            }
        }

        public static void OpenInMacFileBrowser(string path)
        {
            bool openInsidesOfFolder = false;
            // try mac
            string macPath = path.Replace("\\", "/"); // mac finder doesn't like backward slashes

            if (Directory.Exists(macPath)) // if path requested is a folder, automatically open insides of that folder
            {
                openInsidesOfFolder = true;
            }

            // Quotes wrap the path so spaces survive argument splitting; a quote already at either
            // end is not doubled.
            if (!macPath.StartsWith("\""))
            {
                macPath = "\"" + macPath;
            }

            if (!macPath.EndsWith("\""))
            {
                macPath = macPath + "\"";
            }

            // -R reveals the item selected in Finder, so the file /a/b.txt gives -R "/a/b.txt",
            // while a folder gives just the quoted path, which opens it.
            string arguments = (openInsidesOfFolder ? "" : "-R ") + macPath;

            try
            {
                System.Diagnostics.Process.Start("open", arguments);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // tried to open mac finder in windows
                // just silently skip error
                // we currently have no platform define for the current OS we are in, so we resort to this
                e.HelpLink = ""; // do anything with this variable to silence warning about not using it
            }
        }

        public static void OpenInLinuxFileBrowser(string path)
        {
            // xdg-open shows a folder in the desktop's file browser but selects nothing, so a file
            // opens its parent folder; the path goes as one argument, so spaces need no quotes.
            string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(Path.GetFullPath(path));
            var startInfo = new System.Diagnostics.ProcessStartInfo("xdg-open");
            startInfo.ArgumentList.Add(folder);

            try
            {
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // no xdg-open on this system
                // just silently skip error
                e.HelpLink = ""; // do anything with this variable to silence warning about not using it
            }
        }

        public static void OpenInWinFileBrowser(string path)
        {
            bool openInsidesOfFolder = false;
            // try windows
            string winPath = path.Replace("/", "\\"); // windows explorer doesn't like forward slashes

            // The folder check runs on the converted path, so mixed slashes in the input still
            // resolve.
            if (Directory.Exists(winPath)) // if path requested is a folder, automatically open insides of that folder
            {
                openInsidesOfFolder = true;
            }

            try
            {
                // /select, highlights the item in its parent, and /root, opens a folder as the
                // view root; e.g. the folder C:/logs becomes /root,C:\logs, left unquoted.
                System.Diagnostics.Process.Start("explorer.exe", (openInsidesOfFolder ? "/root," : "/select,") + winPath);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // tried to open win explorer in mac
                // just silently skip error
                // we currently have no platform define for the current OS we are in, so we resort to this
                e.HelpLink = ""; // do anything with this variable to silence warning about not using it
            }
        }
    }
}
