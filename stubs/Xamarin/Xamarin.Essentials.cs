// Stand-in for Xamarin.Essentials: preferences kept in a file under the user's local application data folder,
// a connection that the device host switches, the stand-in device's display and versions, and its vibration.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "checkpoint.preferences.json");

        public static string Get(string key, string defaultValue) => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, string value)
        {
            var preferences = Read();
            preferences[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(preferences));
        }

        public static void Clear() => File.Delete(FilePath);

        private static Dictionary<string, string> Read() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
    }

    public enum NetworkAccess { None, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /* the device host switches the connection */
        public static void Switch(NetworkAccess access)
        {
            if (access == NetworkAccess)
                return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public static class DeviceInfo
    {
        public static string Model => "CheckPoint stand-in device";
        public static string Platform => "Android";
        public static string VersionString => "11";
    }

    public static class AppInfo
    {
        public static string VersionString => "1.0";
    }

    public static class Vibration
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }
}
