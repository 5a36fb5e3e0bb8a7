/*
 * Adds undo support to the index generator. Each generator registers itself in an IModelStore
 * under a venue element key. Undoable takes and releases go to the Caretaker as small commands
 * that hold only the store and key, not the generator. When a command runs, it looks the generator
 * up again by key, so it acts on whatever is registered under that key at that moment; if the
 * lookup fails, it calls TelnetLog.Fail and returns false. Serialization wraps the base XML in an
 * outer element that also carries the key, and reading rebuilds the key through the key factory
 * before the base fields.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Utilities
{
    public class UniqueDirectedIndexGeneratorWithUndo : UniqueDirectedIndexGenerator, IUniqueDirectedIndexGeneratorWithUndo
    {
        #region Undo subclasses
        //This Undo-able command takes the specified index, returning false if the
        //index could not be taken.
        private class UndoTakeIndex : ICommand
        {

            /// <summary>
            /// Keeping the store and key instead of a generator reference means the command
            /// resolves the generator through the store each time it runs.
            /// </summary>
            IModelStore _undoStore;
            IVenueElementKey _key;
            Int32 _index;

            public UndoTakeIndex(IUniqueDirectedIndexGeneratorWithUndo indexGenerator, IModelStore undoStore, Int32 index)
            {
                _undoStore = undoStore;
                // The key is copied now, so if the generator's Key is changed later, this command
                // still looks up the old key.
                _key = indexGenerator.Key;
                _index = index;
            }

            public bool Execute()
            {
                IUniqueDirectedIndexGenerator generator = _undoStore.Get(_key) as IUniqueDirectedIndexGenerator;
                if (generator != null)
                {
                    // Redo takes the same index again. With the base implementation this returns
                    // false when the index is already taken or out of range.
                    return generator.TryTakeIndex (_index);
                }
                else
                {
                    TelnetLog.Fail("Couldn't find the index generator!");
                    return false;
                }
            }

            public bool Unexecute()
            {
                IUniqueDirectedIndexGenerator generator = _undoStore.Get(_key) as IUniqueDirectedIndexGenerator;
                if (generator != null)
                {
                    // The base ReleaseIndex ignores indices that are not taken, so this reports
                    // true in either case.
                    generator.ReleaseIndex(_index);
                    return true;
                }
                else
                {
                    TelnetLog.Fail("Couldn't find the index generator!");
                    return false;
                }
            }
        }

        //This Undo-able command releases the specified index; undoing it
        //takes the index again.
        private class UndoReleaseIndex : ICommand
        {
            IModelStore _undoStore;
            IVenueElementKey _key;
            Int32 _index;

            public UndoReleaseIndex(IUniqueDirectedIndexGeneratorWithUndo indexGenerator, IModelStore undoStore, Int32 index)
            {
                _undoStore = undoStore;
                _key = indexGenerator.Key;
                _index = index;
            }

            public bool Execute()
            {
                IUniqueDirectedIndexGenerator generator = _undoStore.Get(_key) as IUniqueDirectedIndexGenerator;
                if (generator != null)
                {
                    generator.ReleaseIndex(_index);
                    return true;
                }
                else
                {
                    TelnetLog.Fail("Couldn't find the index generator!");
                    return false;
                }
            }

            public bool Unexecute()
            {
                IUniqueDirectedIndexGenerator generator = _undoStore.Get(_key) as IUniqueDirectedIndexGenerator;
                if (generator != null)
                {
                    // Undoing a release takes the index back, and this can fail if something else
                    // took that index in the meantime.
                    return generator.TryTakeIndex (_index);
                }
                else
                {
                    TelnetLog.Fail("Couldn't find the index generator!");
                    return false;
                }
            }
        }
        #endregion //Undo subclasses

        public const string XML_INDEX_GENERATOR_WITH_UNDO = "Index_Generator_With_Undo";
        private const string XML_KEY = "Key";

        /// <summary>
        /// The store this generator is registered in under _key. Undo commands find the generator
        /// through it.
        /// </summary>
        private IModelStore _undoStore;
        private IVenueElementKeyFactory _keyFactory;

        private IVenueElementKey _key;

        //Creates an index generator that generates indices in the range [min - max].
        public static IUniqueDirectedIndexGeneratorWithUndo CreateUniqueSmallestIndexGenerator(IModelStore undoStore, IVenueElementKeyFactory keyFactory, Int32 min = 0, Int32 max = Int32.MaxValue, ListSortDirection direction = ListSortDirection.Ascending)
        {
            return new UniqueDirectedIndexGeneratorWithUndo(min, max, direction, undoStore, keyFactory);
        }

        public static IUniqueDirectedIndexGeneratorWithUndo CreateUniqueSmallestIndexGenerator(XElement xml, IModelStore undoStore, IVenueElementKeyFactory keyFactory)
        {
            return new UniqueDirectedIndexGeneratorWithUndo(xml, undoStore, keyFactory);
        }

        public UniqueDirectedIndexGeneratorWithUndo(XElement xml, IModelStore undoStore, IVenueElementKeyFactory keyFactory)
        {
            _undoStore = undoStore;
            // _keyFactory must be assigned before FromXml, because the override rebuilds the key
            // with it. The implicit base constructor has already created an empty taken set.
            _keyFactory = keyFactory;
            FromXml(xml);
            // Registration happens only after FromXml, so the key read from XML is the one used.
            _undoStore.Add(_key, this);
        }

        public UniqueDirectedIndexGeneratorWithUndo(Int32 min, Int32 max, ListSortDirection direction, IModelStore undoStore, IVenueElementKeyFactory keyFactory)
            : base (min, max, direction)
        {
            _undoStore = undoStore;
            _keyFactory = keyFactory;
            // A newly built generator gets a fresh key of the generator key type.
            _key = _keyFactory.MakeNewKey(VenueElementKeyType.UniqueDirectedIndexGenerator);
            _undoStore.Add(_key, this);
        }

        public IVenueElementKey Key
        {
            get
            {
                return _key;
            }
            set
            {
                // The old entry is removed only if something is stored under the old key. The
                // generator is then added under the new key, but commands already recorded keep
                // the old one.
                if (_undoStore.Get(_key) != null)
                {
                    _undoStore.Remove(_key);
                }
                _key = value;
                _undoStore.Add(_key, this);
            }
        }

        //Deletes the index generator from the store.
        public virtual void Dispose()
        {
            // Removes the store entry that undo commands use to find this generator.
            _undoStore.Remove(_key);
        }

        //Takes the next available index as specified by the selected ListSortDirection
        public Int32 TakeNextAvailableIndexWithUndo()
        {
            // The take happens at once and throws when no index is left, and in that case no
            // command is recorded. On success the command is recorded with Add afterwards.
            Int32 index = TakeNextAvailableIndex();
            Caretaker.Instance.Add(new UndoTakeIndex(this, _undoStore, index));
            return index;
        }

        //Releases the specified index.
        public void ReleaseIndexWithUndo(Int32 index)
        {
            // This method never calls ReleaseIndex itself. The release is done by
            // UndoReleaseIndex.Execute through the store lookup, and the command is handed to
            // AddExecute.
            Caretaker.Instance.AddExecute(new UndoReleaseIndex(this, _undoStore, index));
        }

        #region Serialization
        public override XElement ToXml()
        {
            XElement indexGeneratorWithUndoXml = new XElement(XML_INDEX_GENERATOR_WITH_UNDO);
            // The key goes inside a Key element, ahead of the base generator element.
            indexGeneratorWithUndoXml.Add(new XElement(XML_KEY, _key.ToXml()));
            indexGeneratorWithUndoXml.Add(base.ToXml());
            return indexGeneratorWithUndoXml;
        }

        public override void FromXml(XElement r)
        {
            // Single() requires exactly one child under the Key element and throws otherwise.
            _key = _keyFactory.MakeKeyFromXml(r.Element(XML_KEY).Elements().Single());
            // The base fields are read from the nested XML_INDEX_GENERATOR element that base.ToXml
            // wrote.
            base.FromXml(r.Element(XML_INDEX_GENERATOR));
        }

        #endregion Serialization
    }
}
