/*
 * Opens the system file browser at a given path on Windows or macOS. OpenFolder picks the platform
 * routine, which normalises path separators and checks whether the path is an existing directory.
 * It then starts explorer.exe or open with arguments that either open that folder or show the item
 * inside its parent folder.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Utils.Helpers
{
    abstract public class DesktopHelper
    {
        private static void OpenFolderInWin(string path)
        {
            bool isDir = false;

            // Explorer needs backslashes; an existing directory is opened with /root, and anything
            // else goes to /select so its folder opens with it highlighted.
            string argument = @path.Replace("/", "\\");

            if (Directory.Exists(argument))
            {
                isDir = true;
            }

            try
            {
                // A failure to start the process is caught and ignored, so the call returns
                // silently.
                Process.Start("explorer.exe", (isDir ? "/root," : "/select,") + argument);
            }
            catch (Win32Exception win32Exception)
            {
                //if the path refers to a file then win32exception is thrown.
                win32Exception.HelpLink = ""; //do anything or nothing
            }
        }

        private static void OpenFolderInMac(string path)
        {
            bool isDir = false;

            string folder = @path.Replace("\\", "/");
            if (Directory.Exists(folder))
            {
                isDir = true;
            }


            // The path is wrapped in quotes so that spaces stay inside one argument; -R is added
            // for non-directories so the item is revealed in its folder rather than opened.
            if (!folder.StartsWith("\""))
            {
                folder = "\"" + folder;
            }

            if (!folder.EndsWith("\""))
            {
                folder = folder + "\"";
            }

            string argument = (isDir ? "" : "-R ") + folder;

            try
            {
                Process.Start("open", argument);
            }
            catch (Win32Exception win32Exception)
            {
                //if the path refers to a file then win32exception is thrown.
                win32Exception.HelpLink = ""; //do anything or nothing
            }
        }
        
        
        public static void OpenFolder(string path)
        {
            // Other platforms only log a message.
            if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                OpenFolderInWin(path);
            else if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                OpenFolderInMac(path);
            else
                Debug.Log("Only windows and mac desktop platforms are implemented. " + Application.platform.ToString() + " not supported!");
        }
        
        
    }   
}
