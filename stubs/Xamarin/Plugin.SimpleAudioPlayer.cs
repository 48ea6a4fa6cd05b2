// Stand-in for Xam.Plugin.SimpleAudioPlayer: loads a sound from the app's assets and plays it as a line on standard output.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(string fileName);
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new SimpleAudioPlayer();
    }

    internal class SimpleAudioPlayer : ISimpleAudioPlayer
    {
        private string loaded;

        /* false for an asset that is not there */
        public bool Load(string fileName)
        {
            loaded = File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", fileName)) ? fileName : null;
            return loaded != null;
        }

        public void Play()
        {
            if (loaded != null)
                Console.WriteLine("[sound] " + loaded);
        }
    }
}
