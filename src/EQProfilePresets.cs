using System.Collections.Generic;
using System.Linq;

namespace AlriNo
{
    /// <summary>
    /// Genre EQ presets of the Audio page: one entry per ProfileEQType genre, in the enum's
    /// order, with its ten band values, plus the Custom entry. Bands run 0..100 like the EQ
    /// sliders, and 50 is flat.
    /// </summary>
    public class EQProfilePresets
    {
        /// <summary>
        /// Key and name of the Custom entry. It holds no band values and stands for any setting
        /// that matches no genre.
        /// </summary>
        public const string CustomPresetKey = "Custom";

        /// <summary>
        /// The API bands, lowest first, in the order of the values in m_GenreBands.
        /// </summary>
        private static readonly APIValueType[] m_Bands =
        {
            APIValueType.AudioEQ31,
            APIValueType.AudioEQ63,
            APIValueType.AudioEQ125,
            APIValueType.AudioEQ250,
            APIValueType.AudioEQ500,
            APIValueType.AudioEQ1K,
            APIValueType.AudioEQ2K,
            APIValueType.AudioEQ4K,
            APIValueType.AudioEQ8K,
            APIValueType.AudioEQ16K,
        };

        /// <summary>
        /// Band values 31 Hz .. 16 kHz per genre. Every genre differs from all others, so
        /// FindGenre finds at most one.
        /// </summary>
        private static readonly Dictionary<string, int[]> m_GenreBands = new Dictionary<string, int[]>
        {
            { "EQ Off",           new int[] { 50, 50, 50, 50, 50, 50, 50, 50, 50, 50 } },
            { "Blues",            new int[] { 56, 55, 53, 51, 50, 51, 53, 54, 53, 51 } },
            { "Classic",          new int[] { 56, 54, 52, 50, 48, 48, 50, 53, 56, 58 } },
            { "Dance",            new int[] { 62, 60, 56, 51, 48, 49, 52, 55, 57, 58 } },
            { "DJ Set",           new int[] { 64, 62, 57, 52, 49, 48, 51, 54, 57, 59 } },
            { "Electronic",       new int[] { 60, 58, 53, 49, 46, 50, 53, 55, 58, 60 } },
            { "Folk",             new int[] { 48, 50, 52, 53, 52, 51, 53, 55, 54, 52 } },
            { "Hip Hop Hard",     new int[] { 66, 63, 58, 53, 49, 48, 51, 52, 54, 55 } },
            { "Hip Hop Soft",     new int[] { 60, 58, 55, 52, 50, 50, 51, 52, 53, 53 } },
            { "Indie",            new int[] { 53, 53, 52, 50, 50, 52, 55, 56, 55, 53 } },
            { "Jazz",             new int[] { 55, 53, 51, 52, 48, 48, 50, 52, 54, 56 } },
            { "Loudness",         new int[] { 62, 58, 53, 50, 48, 48, 50, 54, 58, 62 } },
            { "Lounge",           new int[] { 53, 53, 52, 51, 50, 48, 47, 49, 51, 52 } },
            { "Metal",            new int[] { 58, 56, 52, 48, 46, 50, 55, 58, 57, 55 } },
            { "Movies",           new int[] { 60, 57, 53, 50, 50, 52, 54, 54, 53, 52 } },
            { "Oldies",           new int[] { 45, 48, 52, 55, 56, 55, 53, 50, 47, 45 } },
            { "Piano",            new int[] { 50, 50, 52, 53, 51, 52, 54, 55, 54, 52 } },
            { "Pop",              new int[] { 48, 50, 53, 56, 57, 55, 52, 50, 49, 48 } },
            { "R&B",              new int[] { 60, 58, 55, 51, 49, 50, 52, 52, 53, 54 } },
            { "Rock Hard",        new int[] { 60, 57, 52, 47, 46, 49, 54, 57, 58, 58 } },
            { "Rock Soft",        new int[] { 55, 54, 52, 49, 48, 50, 53, 55, 55, 54 } },
            { "Triphop",          new int[] { 61, 59, 54, 50, 49, 49, 51, 53, 55, 56 } },
            { "Unplugged",        new int[] { 48, 49, 51, 53, 54, 54, 55, 54, 52, 50 } },
            { "YourTube Lecture", new int[] { 42, 44, 47, 51, 55, 57, 56, 52, 48, 45 } },
            { "YourTube Music",   new int[] { 55, 54, 52, 51, 50, 51, 52, 53, 54, 54 } },
            { "YourTube TV",      new int[] { 52, 51, 51, 52, 54, 55, 54, 52, 50, 49 } },
        };

        /// <summary>
        /// Genre name to genre, in list order, with the Custom entry last.
        /// </summary>
        public IDictionary<string, GenreEQ> AllGenresEQ { get; private set; }

        public EQProfilePresets()
        {
            AllGenresEQ = new Dictionary<string, GenreEQ>();
            foreach (KeyValuePair<string, int[]> kvPair in m_GenreBands)
            {
                GenreEQ genreEQ = new GenreEQ(kvPair.Key);
                for (int i = 0; i < m_Bands.Length; i++)
                {
                    genreEQ.EQVals[m_Bands[i]] = kvPair.Value[i];
                }
                AllGenresEQ[kvPair.Key] = genreEQ;
            }
            AllGenresEQ[CustomPresetKey] = new GenreEQ(CustomPresetKey);
        }

        /// <summary>
        /// Returns the genre whose bands all equal those of genreEQ, or the Custom entry when none
        /// does. Custom is skipped in the search: with no bands it would match anything.
        /// </summary>
        public GenreEQ FindGenre(GenreEQ genreEQ)
        {
            foreach (GenreEQ genre in AllGenresEQ.Values)
            {
                if (genre.Name != CustomPresetKey &&
                    genre.EQVals.All(p => genreEQ.EQVals.TryGetValue(p.Key, out int value) && value == p.Value))
                {
                    return genre;
                }
            }
            return AllGenresEQ[CustomPresetKey];
        }
    }

    /// <summary>
    /// A named set of EQ band values, listed by its name.
    /// </summary>
    public class GenreEQ
    {
        public string Name { get; set; }

        public IDictionary<APIValueType, int> EQVals { get; private set; }

        public GenreEQ()
        {
            EQVals = new Dictionary<APIValueType, int>();
        }

        public GenreEQ(string name) : this()
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
