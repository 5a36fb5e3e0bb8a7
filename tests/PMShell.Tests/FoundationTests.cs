/*
 * Exercises Foundation's shared services through their public calls: the multi-key dictionary,
 * node class-ID helpers, venue-element key round trips, time-code parsing, the Caretaker undo
 * stack, suspend scopes, product lookups, embedded images, object labels, state-variable address
 * ordering and link-folder trees. The Caretaker tests drive small stub commands that append "do",
 * "undo", "finish" and "unfinish" entries to one shared log, so the assertions can check both the
 * stack counts and the exact order in which the caretaker ran them. Caretaker.Instance and the
 * suspend state are reached through static members and shared across tests. For that reason every
 * Caretaker test starts from FreshCaretaker, and every suspend scope is closed by a using block or
 * Dispose before its test ends. Moq mocks supply the product, node, object and state-variable
 * values that the lookups and the label builder read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation;
using Foundation.Interfaces;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class FoundationTests
    {
        /// <summary>
        /// Test key whose parts go into a HashSet, so part order does not matter and a repeated
        /// part counts once.
        /// </summary>
        private class Key : IMultiKey
        {
            public Key(params object[] parts) { Keys = new HashSet<object>(parts); }
            public HashSet<object> Keys { get; private set; }
        }

        [Test]
        public void MultiKeyDictionary_PartialKeyMatchesEveryKeyHoldingAllItsParts()
        {
            var dict = new MultiKeyDictionary<Key, string>();
            dict.Add(new Key("room", 1, "left"), "a");
            dict.Add(new Key("room", 2, "left"), "b");
            dict.Add(new Key("hall", 1, "left"), "c");

            // A partial key matches any stored key whose part set contains all of its parts:
            // ("room", "left") is inside a and b but not c, whose parts hold "hall" instead of
            // "room".
            CollectionAssert.AreEquivalent(new[] { "a", "b" }, dict.GetItemsByPartialKey(new Key("room", "left")));
            CollectionAssert.AreEquivalent(new[] { "a" }, dict.GetItemsByPartialKey(new Key("room", 1)));
            // No stored key holds 3, so the result is empty rather than an error.
            CollectionAssert.IsEmpty(dict.GetItemsByPartialKey(new Key("room", 3)));
            // An empty part set is contained in every key, so all three values come back.
            CollectionAssert.AreEquivalent(new[] { "a", "b", "c" }, dict.GetItemsByPartialKey(new Key()));
        }

        [Test]
        public void MultiKeyDictionary_LookupByValueFindsTheKeyOrThrows()
        {
            var dict = new MultiKeyDictionary<Key, string>();
            var first = new Key("x");
            dict.Add(first, "a");
            dict.Add(new Key("y"), "b");

            // Indexing by value returns the very key instance that was added, not just an equal
            // one.
            Assert.AreSame(first, dict["a"]);
            // A value that was never added throws ValueNotFoundException.
            Assert.Throws<ValueNotFoundException>(() => { var k = dict["missing"]; });

            var added = new Key("z");
            // Assigning through the value indexer adds a new pair, which the key indexer then
            // finds.
            dict["c"] = added;
            Assert.AreEqual("c", dict[added]);
        }

        [Test]
        public void NodeIdHelpers_SortDevicesByClassId()
        {
            // Configurable and fixed card models both support cards; Contrio servers do not.
            Assert.IsTrue(RALRAREXNodeIDHelpers.SupportsCards((ushort)RALRAREXNodeClassID.BLULinkEnhanced));
            Assert.IsTrue(RALRAREXNodeIDHelpers.SupportsCards((ushort)RALRAREXNodeClassID.VliteEight));
            Assert.IsFalse(RALRAREXNodeIDHelpers.SupportsCards((ushort)RALRAREXNodeClassID.Contrio15));

            // Family checks answer from the class ID alone, so a wall-controller ID from the same
            // enumeration is not taken as this family.
            Assert.IsTrue(RALRAREXNodeIDHelpers.IsSoundwebDevice((ushort)RALRAREXNodeClassID.BLULink24));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsSoundwebDevice((ushort)RALRAREXNodeClassID.Contrio30));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsSoundwebDevice((ushort)RALRAREXNodeClassID.WALL_CTRL_1BUTTON));
            // A raw ID is passed here instead of an enumeration member, and the helper is expected
            // to reject it.
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsRALRAREXDevice(0x7FFF));

            Assert.IsTrue(RALRAREXNodeIDHelpers.HasFTPStorage((ushort)RALRAREXNodeClassID.Contrio15));
            Assert.IsFalse(RALRAREXNodeIDHelpers.HasFTPStorage((ushort)RALRAREXNodeClassID.VAF_CTRL));

            // Network-audio support is checked per protocol, so one class ID can pass one protocol
            // check and fail another.
            Assert.IsTrue(RALRAREXNodeIDHelpers.IsDanteCompatible((ushort)RALRAREXNodeClassID.VliteDante));
            Assert.IsFalse(RALRAREXNodeIDHelpers.IsDanteCompatible((ushort)RALRAREXNodeClassID.BluLink824AVB));
            Assert.IsTrue(RALRAREXNodeIDHelpers.IsAVBCompatible((ushort)RALRAREXNodeClassID.BluLink824AVB));
            Assert.IsTrue(RALRAREXNodeIDHelpers.IsCobranetCompatible((ushort)RALRAREXNodeClassID.BLULink2404));

            Assert.IsTrue(LexiconNodeIDHelpers.IsTranscendDevice((ushort)LexiconNodeClassID.Transcend));
            // An ID taken from the other class enumeration is not counted as this family.
            Assert.IsFalse(LexiconNodeIDHelpers.IsTranscendDevice((ushort)RALRAREXNodeClassID.BLULinkEnhanced));
        }

        [Test]
        public void VenueElementKeys_SurviveTheRoundTripThroughXmlAndStrings()
        {
            IVenueElementKeyFactory factory = VenueElementKeyFactory.Instance;
            var key = factory.MakeNewKey(VenueElementKeyType.Device);
            var other = factory.MakeNewKey(VenueElementKeyType.Device);
            // Each MakeNewKey call yields a key distinct from the earlier ones.
            Assert.AreNotEqual(key, other);

            // Both serialised forms, the XML element and the attribute string given with its key
            // type, must parse back to a key equal to the original.
            var fromXml = factory.MakeKeyFromXml(key.ToXml());
            var fromString = factory.MakeKeyFromString(key.ToXmlAttributeString(), VenueElementKeyType.Device);
            Assert.AreEqual(key, fromXml);
            Assert.AreEqual(key, fromString);

            var byKey = new Dictionary<IVenueElementKey, string> { { key, "rack" } };
            // A Dictionary lookup with the parsed key finds the entry stored under the original,
            // so equal keys must also share a hash code.
            Assert.AreEqual("rack", byKey[fromXml]);
            // An element with no key content fails with FormatException rather than producing a
            // key.
            Assert.Throws<FormatException>(() => factory.MakeKeyFromXml(new System.Xml.Linq.XElement("VenueElementKey")));
        }

        [Test]
        public void TimeCode_ParsesClockAndUnitForms()
        {
            TimeCode tc;
            // The clock form is hours:minutes:seconds.frames and formats back unchanged.
            Assert.IsTrue(TimeCode.TryParse("01:02:03.04", out tc));
            Assert.AreEqual("01:02:03.04", tc.ToTimeString());

            // The unit form takes h, m, s and f parts separated by spaces and is normalised to the
            // clock string: "1h 2m 10s 23f" becomes 01:02:10.23.
            Assert.IsTrue(TimeCode.TryParse("1h 2m 10s 23f", out tc));
            Assert.AreEqual("01:02:10.23", tc.ToTimeString());

            TimeCode frames;
            // The unit letter is accepted in upper case, and a frames-only value keeps 150 in
            // frame instead of carrying it into seconds.
            Assert.IsTrue(TimeCode.TryParse("150F", out frames));
            Assert.AreEqual(150, frames.frame);
            // TimeEquals treats the parsed code as the same time as 150 frames at 25 fps, which is
            // six seconds.
            Assert.IsTrue(new TimeCode { frame = 150, fps = 25 }.TimeEquals(frames));
        }

        [Test]
        public void TimeCode_RejectsOutOfRangeParts()
        {
            TimeCode tc;
            // Sixty minutes is out of range, so parsing fails and the out value is left null.
            Assert.IsFalse(TimeCode.TryParse("00:60:00.00", out tc));
            Assert.IsNull(tc);
            // Unit-form parts are range-checked too, so 75 seconds and 300 frames both fail.
            Assert.IsFalse(TimeCode.TryParse("75s", out tc));
            Assert.IsFalse(TimeCode.TryParse("300f", out tc));
            // Text in front of the clock part makes the whole string fail rather than being
            // skipped.
            Assert.IsFalse(TimeCode.TryParse("x1 00:00:10.05", out tc));
            Assert.IsFalse(TimeCode.TryParse("no time here", out tc));
        }

        /// <summary>
        /// Stub command for the Caretaker tests. Execute and Unexecute append "do" or "undo" with
        /// the step's name to the shared log and return false when Fails is set, and Disposed
        /// records whether the caretaker disposed it.
        /// </summary>
        private class Step : ICommand, IDisposable
        {
            private readonly List<string> _log;
            private readonly string _name;
            public bool Fails;
            public bool Disposed;
            public Step(List<string> log, string name) { _log = log; _name = name; }
            public bool Execute() { _log.Add("do " + _name); return !Fails; }
            public bool Unexecute() { _log.Add("undo " + _name); return !Fails; }
            public void Dispose() { Disposed = true; }
        }

        /// <summary>
        /// The same stub marked with IDontSetDirtyFlag, so running it should leave the caretaker's
        /// dirty state alone.
        /// </summary>
        private class CleanStep : Step, IDontSetDirtyFlag
        {
            public CleanStep(List<string> log, string name) : base(log, name) { }
        }

        /// <summary>Cancels an earlier toggle of the same target instead of stacking on it.</summary>
        private class Toggle : Step, IModifyTheUndoStackWhenAdded, IDontSetDirtyFlag
        {
            private readonly string _target;
            public Toggle(List<string> log, string target) : base(log, "toggle " + target) { _target = target; }
            /// <summary>
            /// Matches only another Toggle with the same target, and offers no replacement command.
            /// </summary>
            public bool ShouldTheUndoStackBeModified(IModifyTheUndoStackWhenAdded other, out ICommand replacement)
            {
                replacement = null;
                var toggle = other as Toggle;
                return toggle != null && toggle._target == _target;
            }
        }

        /// <summary>A step with a finishing phase that runs after every step of its composite.</summary>
        private class FinishStep : Step, IFinishCommand
        {
            private readonly List<string> _finishLog;
            private readonly string _finishName;
            /// <summary>
            /// Finish entries go to the same log as do and undo, so a single list shows how the
            /// phases interleave.
            /// </summary>
            public FinishStep(List<string> log, string name) : base(log, name) { _finishLog = log; _finishName = name; }
            public bool ExecuteFinish() { _finishLog.Add("finish " + _finishName); return true; }
            public bool UnexecuteFinish() { _finishLog.Add("unfinish " + _finishName); return true; }
        }

        /// <summary>A command that may cancel others but matches none, and sets the dirty flag.</summary>
        private class Resize : Step, IModifyTheUndoStackWhenAdded
        {
            public Resize(List<string> log) : base(log, "resize") { }
            /// <summary>
            /// Never matches another command, yet it implements the interface and dirties the
            /// state, which is the case the last cancel test needs.
            /// </summary>
            public bool ShouldTheUndoStackBeModified(IModifyTheUndoStackWhenAdded other, out ICommand replacement)
            {
                replacement = null;
                return false;
            }
        }

        /// <summary>
        /// Caretaker.Instance is one shared object, so each Caretaker test clears it first. This
        /// drops the commands, redo entries and save point left by earlier tests.
        /// </summary>
        private static Caretaker FreshCaretaker()
        {
            var caretaker = Caretaker.Instance;
            caretaker.Clear();
            return caretaker;
        }

        [Test]
        public void Caretaker_UndoAndRedoRunTheCommandsInStackOrder()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            // AddExecute and ExecuteAdd both run the command and record it when it succeeds.
            Assert.IsTrue(caretaker.AddExecute(new Step(log, "a")));
            Assert.IsTrue(caretaker.ExecuteAdd(new Step(log, "b")));

            caretaker.Undo();
            caretaker.Undo();
            // With both commands already undone, the third Undo has nothing to act on and adds
            // nothing to the log.
            caretaker.Undo();
            caretaker.Redo();

            // Undo pops newest first, b then a, and Redo runs a again, leaving one entry on each
            // stack.
            CollectionAssert.AreEqual(new[] { "do a", "do b", "undo b", "undo a", "do a" }, log);
            Assert.AreEqual(1, caretaker.UndoCount);
            Assert.AreEqual(1, caretaker.RedoCount);

            // Peek(false) returns the redo stack's top entry, b. Recording c discards that redo
            // history and disposes the dropped command.
            var dropped = (Step)caretaker.Peek(false);
            caretaker.AddExecute(new Step(log, "c"));
            Assert.IsFalse(caretaker.CanRedo, "a new edit drops the redo history");
            Assert.IsTrue(dropped.Disposed);
        }

        [Test]
        public void Caretaker_FailedCommandsLeaveNoEntry()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            var failing = new Step(log, "x") { Fails = true };
            // A command whose Execute returns false makes the call return false, is disposed and
            // is not recorded, whichever of the two call orders is used.
            Assert.IsFalse(caretaker.AddExecute(failing));
            Assert.IsTrue(failing.Disposed);
            var failingToo = new Step(log, "y") { Fails = true };
            Assert.IsFalse(caretaker.ExecuteAdd(failingToo));
            Assert.IsTrue(failingToo.Disposed);
            Assert.AreEqual(0, caretaker.UndoCount);

            // An undo that fails drops the command and the redo history.
            var good = new Step(log, "z");
            caretaker.AddExecute(good);
            // Fails is set after the command has run, so only its Unexecute fails.
            good.Fails = true;
            caretaker.Undo();
            Assert.AreEqual(0, caretaker.UndoCount);
            Assert.AreEqual(0, caretaker.RedoCount);
            Assert.IsTrue(good.Disposed);
        }

        [Test]
        public void Caretaker_DirtyStateFollowsTheSavePoint()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            Assert.IsFalse(caretaker.IsDirty);
            // A fresh caretaker is clean, and a command marked IDontSetDirtyFlag keeps it clean.
            caretaker.AddExecute(new CleanStep(log, "select"));
            Assert.IsFalse(caretaker.IsDirty, "commands that do not set the dirty flag leave the venue clean");

            caretaker.AddExecute(new Step(log, "move"));
            Assert.IsTrue(caretaker.IsDirty);
            // Save marks the current stack position as the save point, and the state is dirty
            // whenever the stack sits anywhere else.
            caretaker.Save();
            Assert.IsFalse(caretaker.IsDirty);

            caretaker.AddExecute(new CleanStep(log, "select again"));
            Assert.IsFalse(caretaker.IsDirty);
            caretaker.Undo();
            // The first Undo removes the clean select and stays at the save point. The second
            // undoes move, which leaves the save point and makes the state dirty.
            caretaker.Undo();
            Assert.IsTrue(caretaker.IsDirty, "the saved command was undone");
            // Redo brings move back and returns to the save point, so the state is clean again.
            caretaker.Redo();
            Assert.IsFalse(caretaker.IsDirty);

            caretaker.Undo();
            // Undoing move and then recording a new command discards the redo entries holding
            // move. The save point can no longer be reached, so even a clean command leaves the
            // state dirty.
            caretaker.AddExecute(new CleanStep(log, "select elsewhere"));
            Assert.IsTrue(caretaker.IsDirty, "the saved state can no longer be reached");

            // Clear resets the dirty state even after it was set by hand.
            caretaker.SetIsDirtyManually();
            caretaker.Clear();
            Assert.IsFalse(caretaker.IsDirty);
        }

        [Test]
        public void Caretaker_AutoCompositingGroupsCommandsIntoOneStep()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            caretaker.IsAutoCompositing = true;
            // The flag nests, so two sets to true need two sets to false before the group closes.
            // As a result a and b land in one composite and c stands alone.
            caretaker.IsAutoCompositing = true;
            caretaker.AddExecute(new Step(log, "a"));
            caretaker.IsAutoCompositing = false;
            caretaker.AddExecute(new Step(log, "b"));
            caretaker.IsAutoCompositing = false;
            caretaker.AddExecute(new Step(log, "c"));

            // There are two entries: the composite of a and b, then c. Undo runs c first, then the
            // composite undoes b before a.
            Assert.AreEqual(2, caretaker.UndoCount);
            caretaker.Undo();
            caretaker.Undo();
            CollectionAssert.AreEqual(new[] { "do a", "do b", "do c", "undo c", "undo b", "undo a" }, log);

            // Both entries have been undone, so opening and closing a group that records nothing
            // must leave the count at zero.
            caretaker.IsAutoCompositing = true;
            caretaker.IsAutoCompositing = false;
            Assert.AreEqual(0, caretaker.UndoCount, "a scope that recorded nothing leaves no step");
        }

        [Test]
        public void Caretaker_ACancellingCommandRemovesItsCounterpartAndWhatLiesAboveIt()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            caretaker.AddExecute(new Step(log, "move"));
            caretaker.AddExecute(new Toggle(log, "panel"));
            caretaker.AddExecute(new CleanStep(log, "select"));
            // This toggle matches the earlier panel toggle. The earlier toggle and the clean
            // select above it are removed and the new toggle is not recorded, leaving only move.
            caretaker.Add(new Toggle(log, "panel"));
            Assert.AreEqual(1, caretaker.UndoCount);

            caretaker.AddExecute(new Toggle(log, "panel"));
            caretaker.AddExecute(new Step(log, "resize"));
            // Here the plain resize step between the toggles dirties the state, so no cancel
            // happens and the new toggle is recorded as a fourth entry.
            caretaker.Add(new Toggle(log, "panel"));
            Assert.AreEqual(4, caretaker.UndoCount, "a dirtying command in between stops the cancel");
        }

        [Test]
        public void Caretaker_UndoingACompositeUnwindsItsFinishStepsNewestFirst()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            caretaker.IsAutoCompositing = true;
            caretaker.AddExecute(new FinishStep(log, "a"));
            caretaker.AddExecute(new FinishStep(log, "b"));
            caretaker.IsAutoCompositing = false;
            // Clearing the log after the composite closes keeps only the entries the Undo makes.
            log.Clear();

            caretaker.Undo();
            // Undo unexecutes the steps newest first, then undoes each finish phase, also newest
            // first.
            CollectionAssert.AreEqual(new[] { "undo b", "undo a", "unfinish b", "unfinish a" }, log);
        }

        [Test]
        public void Caretaker_ADirtyingCommandThatMayCancelOthersStopsTheCancelToo()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            caretaker.AddExecute(new Toggle(log, "panel"));
            caretaker.AddExecute(new Resize(log));
            // Resize matches nothing but dirties the state, so it blocks the cancel and all three
            // commands stay.
            caretaker.Add(new Toggle(log, "panel"));
            Assert.AreEqual(3, caretaker.UndoCount, "the resize stays undoable");
        }

        [Test]
        public void SuspendAction_CountsNestedScopesAndFinishesOnce()
        {
            var type = SuspendAction.SuspendActionType.SELECTION_REFRESH;
            int runs = 0;
            Action refresh = () => runs++;
            using (new GenericFinalRefreshSuspendAction(type))
            {
                var inner = new GenericFinalRefreshSuspendAction(type);
                // The same delegate is queued twice yet runs only once, and only when the last
                // scope of this type ends.
                GenericFinalRefreshSuspendAction.DoThisActionOnceSuspendIsDone(type, refresh);
                GenericFinalRefreshSuspendAction.DoThisActionOnceSuspendIsDone(type, refresh);
                inner.Dispose();
                // Disposing inner a second time must not release the outer scope's hold, so the
                // type stays suspended.
                inner.Dispose();
                Assert.IsTrue(SuspendAction.ActionIsSuspended(type));
                Assert.AreEqual(0, runs);
            }
            Assert.IsFalse(SuspendAction.ActionIsSuspended(type));
            Assert.AreEqual(1, runs);
        }

        /// <summary>Queues its refresh as the batch it joined finishes.</summary>
        private class BatchListener : IWantNotificationWhenBatchProcessingFinishes
        {
            public int Refreshes;
            public void BatchProcessComplete() { BatchProcessingSuspendAction.AddMethod(Refresh); }
            private void Refresh() { Refreshes++; }
        }

        [Test]
        public void BatchProcessing_WorkAListenerQueuesAsTheBatchEndsRunsAndTheBatchEnds()
        {
            var listener = new BatchListener();
            var batch = Task.Run(() =>
            {
                using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.FileLoadBatchProcessing))
                {
                    // First(listener) returns true. When the using scope ends the listener is
                    // told, queues Refresh, and that queued work still runs before the batch
                    // finishes.
                    Assert.IsTrue(BatchProcessingSuspendAction.First(listener));
                }
            });
            // The timeout turns a batch that never ends into a test failure instead of a hang.
            Assert.IsTrue(batch.Wait(5000), "the batch ends");
            Assert.AreEqual(1, listener.Refreshes);
        }

        [Test]
        public void SuspendAction_CombinedTypesSuspendEachOfThem()
        {
            var combined = SuspendAction.SuspendActionType.BeingSerialized | SuspendAction.SuspendActionType.InteractivelyMoving;
            using (new SuspendAction(SuspendAction.SuspendActionType.InteractivelyMoving))
            {
                using (new SuspendAction(combined))
                {
                    // Suspending a combined value suspends each flag in it, and the combined value
                    // also reads as suspended. CursorAnimate is not in the mask, so it does not.
                    Assert.IsTrue(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.BeingSerialized));
                    Assert.IsTrue(SuspendAction.ActionIsSuspended(combined));
                    Assert.IsFalse(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.CursorAnimate));
                }
                // Closing the inner scope releases BeingSerialized, but InteractivelyMoving stays
                // suspended because the outer scope still holds it.
                Assert.IsFalse(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.BeingSerialized));
                Assert.IsTrue(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.InteractivelyMoving));
            }
            Assert.IsFalse(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.InteractivelyMoving));
        }

        [Test]
        public void VEQSelect_EverySpellingOfAnEquationIsOneValue()
        {
            // Alias spellings are equal enum values, so either name selects the same equation,
            // while distinct equations stay unequal.
            Assert.AreEqual(VEQSelect.Minimum, VEQSelect.Min);
            Assert.AreEqual(VEQSelect.Maximum, VEQSelect.max);
            Assert.AreEqual(VEQSelect.MaxAbsValue, VEQSelect.MaxAbs);
            Assert.AreEqual(VEQSelect.And, VEQSelect.LogicAnd);
            Assert.AreNotEqual(VEQSelect.And, VEQSelect.min);
            Assert.AreNotEqual(VEQSelect.MaxAbsValue, VEQSelect.Default);
        }

        [Test]
        public void Caretaker_RecordsNothingWhileAddingIsSuspended()
        {
            var log = new List<string>();
            var caretaker = FreshCaretaker();
            using (new SuspendAction(SuspendAction.SuspendActionType.ADD_UNDO_ACTION))
            {
                // While ADD_UNDO_ACTION is suspended, AddExecute still runs the command but
                // records nothing.
                caretaker.AddExecute(new Step(log, "a"));
            }
            Assert.AreEqual(0, caretaker.UndoCount);
            CollectionAssert.AreEqual(new[] { "do a" }, log);
        }

        /// <summary>
        /// Builds a Moq IProductInfo that returns the given values, with secondary names and IDs
        /// defaulting to null.
        /// </summary>
        private static IProductInfo Product(string name, string className, ushort classId, string[] secondaryNames = null, ushort[] secondaryIds = null)
        {
            var product = new Moq.Mock<IProductInfo>();
            product.SetupGet(p => p.ProductName).Returns(name);
            product.SetupGet(p => p.NodeClassName).Returns(className);
            product.SetupGet(p => p.NodeClassID).Returns(classId);
            product.SetupGet(p => p.SecondaryClassNames).Returns(secondaryNames);
            product.SetupGet(p => p.SecondaryClassIDs).Returns(secondaryIds);
            return product.Object;
        }

        [Test]
        public void ProductInfoCollection_FindsProductsByNameOrClass()
        {
            var products = new ProductInfoCollection();
            // The amp has null secondary lists, so the lookups below must pass over entries
            // without them.
            var amp = Product("Amp 4x3500 HD", "AMP4", 0x20);
            var processor = Product("Processor 8D", "PROC8D", 0x30, new[] { "PROC8D-3" }, new ushort[] { 0x31 });
            products.Add(amp);
            products.Add(processor);

            // FindProductClassName matches either the product name or its primary class name.
            Assert.AreSame(amp, products.FindProductClassName("Amp 4x3500 HD"));
            Assert.AreSame(amp, products.FindProductClassName("AMP4"));
            // GetProdInfoFromClassName finds a product by a secondary class name, but not by its
            // product name.
            Assert.AreSame(processor, products.GetProdInfoFromClassName("PROC8D-3"));
            Assert.IsNull(products.GetProdInfoFromClassName("Amp 4x3500 HD"));
            Assert.IsNull(products.FindProductClassName("unknown"));

            // The primary ID maps to the primary name and a secondary ID to its secondary name,
            // while an unknown ID gives null.
            Assert.AreEqual("PROC8D", products.GetClassNameFromClassID(0x30));
            Assert.AreEqual("PROC8D-3", products.GetClassNameFromClassID(0x31));
            Assert.IsNull(products.GetClassNameFromClassID(0x99));

            // The primary and secondary names of one product are equivalent, and any name is
            // equivalent to itself, even one that no product holds.
            Assert.IsTrue(products.IsEquivalentClassName("PROC8D", "PROC8D-3"));
            Assert.IsTrue(products.IsEquivalentClassName("X", "X"));
            Assert.IsFalse(products.IsEquivalentClassName("PROC8D", "AMP4"));

            // Adding a second product under a product name already in use throws
            // ArgumentException. Remove and Contains both work by product name.
            Assert.Throws<ArgumentException>(() => products.Add(Product("Amp 4x3500 HD", "AMP4", 0x20)));
            products.Remove("Amp 4x3500 HD");
            Assert.IsFalse(products.Contains("Amp 4x3500 HD"));
            CollectionAssert.AreEqual(new[] { processor }, products.Collection);
        }

        [Test]
        public void AssemblyLoader_FindsADeviceImageByTheFileNameOfItsPathOrGivesNull()
        {
            var assembly = typeof(FoundationTests).Assembly;

            // The lookup uses only the file name of the path and finds the image embedded in this
            // test assembly. A missing name or a null path gives null rather than an exception.
            using (var image = AssemblyLoader.GetImageFromAssembly(assembly, @"C:\Program\devices\VenueRoot.png"))
            {
                Assert.IsNotNull(image);
                Assert.Greater(image.Width, 0);
            }
            Assert.IsNull(AssemblyLoader.GetImageFromAssembly(assembly, @"C:\Program\devices\Missing.png"));
            Assert.IsNull(AssemblyLoader.GetImageFromAssembly(assembly, null));
        }

        [Test]
        public void HiQnetThingLabels_LeadTheNameWithItsOwnersAndAddressOnlyWhereAsked()
        {
            var node = new Moq.Mock<INode>();
            node.Setup(n => n.Name).Returns("Amp");
            node.Setup(n => n.GetNodeAddress()).Returns(7);
            var address = new Utilities.IQNetAddress(7, 1, 300);
            var hqObject = new Moq.Mock<IHiQnetObject>();
            hqObject.Setup(o => o.Name).Returns("Input");
            hqObject.Setup(o => o.INode).Returns(node.Object);
            hqObject.Setup(o => o.IQAddress).Returns(address);
            var sv = new Moq.Mock<IDeviceStateVariable>();
            sv.Setup(s => s.Name).Returns("Gain");
            sv.Setup(s => s.Parent).Returns(hqObject.Object);
            sv.Setup(s => s.Address).Returns(new StateVariableAddress(address, 4));
            // Expected addresses come from the converter rather than from literals, so the asserts
            // do not fix a hex or decimal form.
            string objectAddress = Utilities.HexOrDecimalAddressConverter.ConvertObjectAddress(address, false);

            // With both flags false the label is the bare name. With both true it is the address,
            // then the owners and the name, joined by " : ".
            Assert.AreEqual("Input", HiQnetThingLabelBuilder.GetLabel(hqObject.Object, false, false));
            Assert.AreEqual(objectAddress + " : Amp : Input", HiQnetThingLabelBuilder.GetLabel(hqObject.Object, true, true));
            // A state variable's label adds a dot and its converted ID after the object address,
            // and its own name follows its parent's.
            Assert.AreEqual(objectAddress + "." + Utilities.HexOrDecimalAddressConverter.ConvertSVID(4) + " : Amp : Input : Gain",
                            HiQnetThingLabelBuilder.GetLabel(sv.Object, true, true));
            Assert.AreEqual(Utilities.HexOrDecimalAddressConverter.ConvertNodeAddress(7, false) + " : Amp", HiQnetThingLabelBuilder.GetLabel(node.Object, true));
            // A null node gives an empty string rather than an exception.
            Assert.AreEqual(string.Empty, HiQnetThingLabelBuilder.GetLabel((INode)null, true));
        }

        [Test]
        public void StateVariableAddresses_SortByObjectAddressThenId()
        {
            var first = new StateVariableAddress(new Utilities.IQNetAddress(7, 1, 300), 9);
            var second = new StateVariableAddress(new Utilities.IQNetAddress(7, 1, 301), 2);

            // The object address is compared first, so 300 sorts before 301 even though the IDs
            // are 9 and 2. With the same object, ID 9 sorts before 10, and equal parts compare as
            // 0.
            Assert.Less(first.CompareTo(second), 0);
            Assert.Less(first.CompareTo(new StateVariableAddress(new Utilities.IQNetAddress(7, 1, 300), 10)), 0);
            Assert.AreEqual(0, first.CompareTo(new StateVariableAddress(new Utilities.IQNetAddress(7, 1, 300), 9)));
        }

        [Test]
        public void LinkFolderTree_ContainsFoldersAtAnyDepthBelowItOnly()
        {
            IVenueElementKey rootKey = new VenueElementKey("root", VenueElementKeyType.Explorer), childKey = new VenueElementKey("child", VenueElementKeyType.Explorer), leafKey = new VenueElementKey("leaf", VenueElementKeyType.Explorer);
            var root = new HierachicalHiQnetLinkFolderData(rootKey);
            var child = new HierachicalHiQnetLinkFolderData(childKey);
            var leaf = new HierachicalHiQnetLinkFolderData(leafKey);
            root.AddChild(child);
            child.AddChild(leaf);

            // ContainsDescendant searches every depth below the node and finds the grandchild
            // leaf. A node is never counted as containing itself or its parent.
            Assert.IsTrue(root.ContainsDescendant(leafKey));
            Assert.AreSame(leaf, root.FindDescendantFolderData(leafKey));
            Assert.IsFalse(root.ContainsDescendant(rootKey));
            Assert.IsFalse(child.ContainsDescendant(rootKey));
        }
    }
}
