// Stand-in for the Android device and Mono.Android, which can't be had here: only the members that SimpleSave calls.
using System;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        // How the device starts the activity.
        public void PerformCreate(Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        // The device's log shows each broadcast.
        public void SendBroadcast(Intent intent)
        {
            // Only writes the intent's action and data to the console, whereas on a device the
            // broadcast is delivered to the receivers registered for it, such as the media
            // scanner.
            Console.WriteLine($"broadcast {intent.Action} {intent.Data}");
        }
    }

    public class Intent
    {
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";

        public readonly string Action;
        public Android.Net.Uri Data;

        public Intent(string action)
        {
            Action = action;
        }

        public void SetData(Android.Net.Uri data)
        {
            Data = data;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.Net
{
    public class Uri
    {
        private string uri;

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri { uri = "file://" + System.IO.Path.GetFullPath(file.ToString()) };
        }

        public override string ToString()
        {
            return uri;
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";

        // External storage is the folder that EXTERNAL_STORAGE names, as on a device, else ./sdcard.
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(new Java.IO.File(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? "sdcard"), type);
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.IO
{
    public class File
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public File(File parent, string child)
        {
            path = System.IO.Path.Combine(parent.path, child);
        }

        public bool Exists()
        {
            return System.IO.Path.Exists(path);
        }

        public void Mkdirs()
        {
            // Returns nothing and throws if the folder can't be made, whereas Java's mkdirs
            // returns a bool and gives false on failure.
            System.IO.Directory.CreateDirectory(path);
        }

        public override string ToString()
        {
            return path;
        }
    }
}
