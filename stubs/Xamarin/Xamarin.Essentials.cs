// Stand-in for Xamarin.Essentials: preferences kept in a file under the user's local application data folder,
// secure storage in a file of its own beside it (the device's keystore is not rebuilt), a connection that the
// device host switches, the stand-in device's display and versions, and its vibration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly KeyFile Values = new KeyFile("checkpoint.preferences.json");

        public static string Get(string key, string defaultValue) => Values.Get(key, defaultValue);

        public static void Set(string key, string value) => Values.Set(key, value);

        public static void Clear() => Values.Clear();
    }

    public static class SecureStorage
    {
        private static readonly KeyFile Values = new KeyFile("checkpoint.securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Values.Get(key, null));

        public static Task SetAsync(string key, string value)
        {
            Values.Set(key, value);
            return Task.CompletedTask;
        }

        public static void RemoveAll() => Values.Clear();
    }

    /* keys and values kept as JSON in a file of the local application data folder */
    internal class KeyFile
    {
        private readonly string name;

        public KeyFile(string name)
        {
            this.name = name;
        }

        private string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), name);

        public string Get(string key, string defaultValue) => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public void Set(string key, string value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public void Clear() => File.Delete(FilePath);

        private Dictionary<string, string> Read() =>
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
        /// <summary>
        /// A fixed phone-sized display, where the library reports the real screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    /// <summary>
    /// Fixed values, where Xamarin.Essentials reads the model, platform and Android version from
    /// the device itself.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => "CheckPoint stand-in device";
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => "11";
    }

    public struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android => new DevicePlatform("Android");

        public override string ToString() => name;
    }

    public static class AppInfo
    {
        /// <summary>
        /// Always 1.0, where Xamarin.Essentials reads the installed package's version name.
        /// </summary>
        public static string VersionString => "1.0";
    }

    public static class Vibration
    {
        /// <summary>
        /// Prints a line where the library runs the device's vibrator.
        /// </summary>
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }
}
