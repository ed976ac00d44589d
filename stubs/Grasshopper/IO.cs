// Stand-in for the host CAD program's API (GH_IO): serialisation chunks held in memory.
// Only the members the plug-in calls.
using System.Collections.Generic;
using GH_IO.Serialization;

namespace GH_IO
{
    public interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }
}

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        GH_IWriter CreateChunk(string name);
        void SetString(string itemName, string itemValue);
    }

    public interface GH_IReader
    {
        GH_IReader FindChunk(string name);
        string GetString(string itemName);
        bool ItemExists(string itemName);
    }

    /// <summary>
    /// A named chunk of string items and child chunks, readable as written.
    /// </summary>
    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, string> mItems = new Dictionary<string, string>();
        private readonly Dictionary<string, GH_LooseChunk> mChunks = new Dictionary<string, GH_LooseChunk>();

        public GH_LooseChunk(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public GH_IWriter CreateChunk(string name)
        {
            GH_LooseChunk c = new GH_LooseChunk(name);
            mChunks[name] = c;
            return c;
        }

        public void SetString(string itemName, string itemValue)
        {
            mItems[itemName] = itemValue;
        }

        public GH_IReader FindChunk(string name)
        {
            GH_LooseChunk c;
            return mChunks.TryGetValue(name, out c) ? c : null;
        }

        public string GetString(string itemName)
        {
            string v;
            return mItems.TryGetValue(itemName, out v) ? v : null;
        }

        public bool ItemExists(string itemName)
        {
            return mItems.ContainsKey(itemName);
        }
    }
}
