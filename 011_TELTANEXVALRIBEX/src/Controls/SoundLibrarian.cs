/*
 * Wraps a SoundPlayer for each sound and caches one SoundItem per resource name and type in a
 * single shared list. Every rule naming the same sound therefore gets the same player. Lookups
 * hold a lock on the list, so concurrent callers cannot add duplicates.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.Media;

    /// <summary>
    /// A sound a logic rule plays when it fires: once, or looping until stopped.
    /// </summary>
    public class SoundItem
    {
        private readonly SoundPlayer _player;

        public SoundItem(string resourceName, ResType resType)
        {
            ResourceName = resourceName;
            ResType = resType;
            _player = new SoundPlayer(resourceName);
        }

        public string ResourceName { get; private set; }

        public ResType ResType { get; private set; }

        public void Play()
        {
            Play(false);
        }

        public void Play(bool loop)
        {
            // Looping playback repeats until Stop is called; the parameterless Play plays once.
            if (loop)
                _player.PlayLooping();
            else
                _player.Play();
        }

        public void Stop()
        {
            _player.Stop();
        }
    }

    /// <summary>
    /// Process-wide cache of the rules' sounds, one item per file, like the image librarian.
    /// </summary>
    public class SoundLibrarian
    {
        private static readonly SoundLibrarian _Instance = new SoundLibrarian();
        private readonly List<SoundItem> _items = new List<SoundItem>();

        public static SoundLibrarian Instance
        {
            get { return _Instance; }
        }

        public SoundItem LookupResource(string resourceName, ResType resType)
        {
            lock (_items)
            {
                // An item matches only when both the name and the ResType agree. The same name
                // with another ResType gets an item of its own.
                SoundItem item = _items.Find(s => s.ResourceName == resourceName && s.ResType == resType);
                if (item == null)
                {
                    item = new SoundItem(resourceName, resType);
                    _items.Add(item);
                }
                return item;
            }
        }
    }
}
