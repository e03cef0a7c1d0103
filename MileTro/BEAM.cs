/*
 * Stores an accumulated seconds count and a full-video string in Xamarin.Essentials Preferences
 * under two fixed keys. saveData writes the one key chosen by args, resetData removes one key or
 * both, and the getters return defaults when a key is absent. SECOND and FULLVID expose the key
 * names so callers can pass them as args.
 */
using System;
using Xamarin.Essentials;

namespace MileTro
{
    public class BEAM
    {
        private const string second = "Seconds";
        private const string fullVideo = "Full Video";

        public int getAccumulatedSecs()
        {
            try
            {
                if (Preferences.ContainsKey(second))
                {
                    // saveData stores this key as an int, so it is read back with an int default
                    // and then converted.
                    return Convert.ToInt32(Preferences.Get(second, 0));
                }
                return 0;
            }
            catch (Exception e)
            { }

            // Reached only when reading throws; a missing key returns 0 instead.
            return 301;

        }

        public bool resetData(string args = "all")
        {
            try
            {
                switch (args)
                {
                    case second:
                        Preferences.Remove(args);
                        break;
                    case fullVideo:
                        Preferences.Remove(args);
                        break;
                    // Any args other than the two key names, including the default "all", clears
                    // both keys.
                    default:
                        Preferences.Remove(second);
                        Preferences.Remove(fullVideo);
                        break;
                }
                return true;
            }
            catch (Exception e)
            { }

            return false;

        }

        public bool saveData(string args, int sec = 0, string fullVid = "none")
        {
            try
            {
                // An args value matching neither key writes nothing, and the method still returns
                // true.
                switch (args)
                {
                    case second:
                        Preferences.Set(second, sec);
                        break;
                    case fullVideo:
                        Preferences.Set(fullVideo, fullVid);
                        break;
                }
            }
            catch (Exception e) { }
            return true;
        }

        public string getFullVid()
        {
            try
            {
                if (Preferences.ContainsKey(fullVideo))
                {
                    return Preferences.Get(fullVideo, "None");
                }
                return "None";
            }
            catch (Exception e)
            { }

            return "None";
        }

        public string FULLVID() { return fullVideo; }
        public string SECOND() { return second; }
    }
}
