/*
 * Tests the measurement message layer in isolation. Command classes turn inputs into parameter
 * text with GetParams and read reply text with ParseParameters. SAPIMsgFactory maps command ids to
 * message objects. MeasurementMessageManager is built on mocks by Session, which records every
 * published event and sent request. SAPIConnectionManager is tested over a real loopback TCP
 * socket, where the test plays the application: ReadPacket and ReadExactly read framed requests,
 * Reply builds framed replies, and Connect wraps the socket setup, the opening echo and the
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement;
using Measurement.Messages;
using Moq;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class MeasurementTests
    {
        /// <summary>
        /// Accepts either CRLF or LF and drops empty entries, so assertions do not depend on which
        /// separator GetParams uses.
        /// </summary>
        private static string[] Lines(string parameters)
        {
            return parameters.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Test]
        public void AvgSet_RequestCarriesNumbers_AndItsReplyIsReadBack()
        {
            var cmd = new SAPICmdAvgSet { GroupType = SAPI_GROUP_TYPE.XFer, MeasName = "Ch1", AverageVal = SAPI_AVERAGE.sapiAvgFIFO4 };

            // Enum inputs are sent as their integer values, one name:value pair per line, in the
            // order Type, Meas, Avg.
            CollectionAssert.AreEqual(new[] { "Type:" + (int)SAPI_GROUP_TYPE.XFer, "Meas:Ch1", "Avg:" + (int)SAPI_AVERAGE.sapiAvgFIFO4 }, Lines(cmd.GetParams));
            Assert.AreEqual((int)SAPI_CMDS.sapiCmdAvgSet, cmd.CommandID);

            var reply = new SAPICmdAvgSet();
            // A reply may quote the name, separate lines with CRLF, give Avg as an enum name
            // instead of a number, and end with a NUL; all of these are accepted.
            Assert.IsTrue(reply.ParseParameters("Type:" + (int)SAPI_GROUP_TYPE.Spec + "\r\nMeas:\"Mic 2\"\r\nAvg:sapiAvgSlow\0"));
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, reply.GroupType);
            Assert.AreEqual("Mic 2", reply.MeasName);
            Assert.AreEqual(SAPI_AVERAGE.sapiAvgSlow, reply.AverageVal);
        }

        [Test]
        public void AvgSet_EmptyReplySucceeds_NullOrIncompleteReplyFails()
        {
            var cmd = new SAPICmdAvgSet { MeasName = "Ch1" };
            // An empty reply counts as success and leaves the fields as set, while null fails.
            Assert.IsTrue(cmd.ParseParameters(string.Empty));
            Assert.AreEqual("Ch1", cmd.MeasName);
            Assert.IsFalse(cmd.ParseParameters(null));

            // The name is stored before the missing average fails the reply.
            Assert.IsFalse(cmd.ParseParameters("Type:1\nMeas:Ch9"));
            Assert.AreEqual("Ch9", cmd.MeasName);
            // A reply missing the Type line fails even when the other fields are present.
            Assert.IsFalse(new SAPICmdAvgSet().ParseParameters("Meas:Ch1\nAvg:1"));
        }

        [Test]
        public void GroupGetStatus_ReplyListsChannelsAndRunningChannels()
        {
            var cmd = new SAPICmdGroupGetStatus { GroupTypeInput = SAPI_GROUP_TYPE.XFer, GroupNameInput = "G" };
            CollectionAssert.AreEqual(new[] { "Type:" + (int)SAPI_GROUP_TYPE.XFer, "Group:G" }, Lines(cmd.GetParams));

            // Fields may come in any order; empty entries in the Running list are skipped, and the
            // trailing NUL is ignored.
            Assert.IsTrue(cmd.ParseParameters("Group:\"Main\"\nType:" + (int)SAPI_GROUP_TYPE.Spec + "\nNum:3\nMembers:\"A\",\"B\",\"C\"\nRunning:\"B\",,\0"));
            Assert.AreEqual("Main", cmd.GroupNameInput);
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, cmd.GroupTypeInput);
            CollectionAssert.AreEqual(new[] { "A", "B", "C" }, cmd.Channels);
            CollectionAssert.AreEqual(new[] { "B" }, cmd.RunningChannels);
        }

        [Test]
        public void GroupGetStatus_CountMismatchOrWrongShapeOfReply()
        {
            // Members that disagree with the count are dropped, the reply still succeeds.
            var cmd = new SAPICmdGroupGetStatus();
            // Num says 3 but only two members follow: Channels stays empty, Running is still read,
            // and the parse still succeeds.
            Assert.IsTrue(cmd.ParseParameters("Group:G\nType:1\nNum:3\nMembers:A,B\nRunning:A"));
            CollectionAssert.IsEmpty(cmd.Channels);
            CollectionAssert.AreEqual(new[] { "A" }, cmd.RunningChannels);

            // More running channels than Num, a missing Running line and a non-numeric Num each
            // fail the whole parse.
            Assert.IsFalse(new SAPICmdGroupGetStatus().ParseParameters("Group:G\nType:1\nNum:1\nMembers:A\nRunning:A,B"));
            Assert.IsFalse(new SAPICmdGroupGetStatus().ParseParameters("Group:G\nType:1\nNum:1\nMembers:A"));
            Assert.IsFalse(new SAPICmdGroupGetStatus().ParseParameters("Group:G\nType:1\nNum:x\nMembers:A\nRunning:A"));
        }

        [Test]
        public void MeasGetStatus_ReplyTypeChoosesTheStatusThatIsParsed()
        {
            var cmd = new SAPICmdMeasGetStatus();
            // Type E_LIVE_XFER selects the transfer status, which also reads Delay and Track in
            // addition to the fields every live status has.
            Assert.IsTrue(cmd.ParseParameters("Group:G\nNum:1\nMeas:\"Ch1\"\nType:E_LIVE_XFER\nFFT:sapiFFT1k\nAvg:sapiAvgFIFO8\nSR:48000\nDelay:1.25\nTrack:True\0"));
            var xfer = cmd.MeaStatusOutput as ILiveXferMeasStatus;
            Assert.IsNotNull(xfer);
            Assert.AreEqual("G", xfer.GroupName);
            Assert.AreEqual("Ch1", xfer.ChannelName);
            Assert.AreEqual(SAPI_MEAS_TYPE.E_LIVE_XFER, xfer.MeasType);
            Assert.AreEqual(SAPI_FFT.sapiFFT1k, xfer.FFT);
            Assert.AreEqual(SAPI_AVERAGE.sapiAvgFIFO8, xfer.Avg);
            Assert.AreEqual(48000, xfer.SampleRate);
            Assert.AreEqual(1.25f, xfer.Delay);
            Assert.IsTrue(xfer.DelayTrackState);

            var spec = new SAPICmdMeasGetStatus();
            // FFT and Avg also parse from plain numbers here. The unreadable SR leaves SampleRate
            // at 0 without failing the reply.
            Assert.IsTrue(spec.ParseParameters("Group:G\nNum:1\nMeas:Ch2\nType:E_LIVE_SPEC\nFFT:1024\nAvg:2\nSR:x"));
            Assert.IsInstanceOf<LiveSpecMeasStatus>(spec.MeaStatusOutput);
            Assert.IsNotInstanceOf<ILiveXferMeasStatus>(spec.MeaStatusOutput);
            Assert.AreEqual(0, ((ILiveMeasStatus)spec.MeaStatusOutput).SampleRate);
        }

        [Test]
        public void MeasGetStatus_UnreadableTypeOrMissingFieldsFail()
        {
            // An unknown Type fails, as does a reply lacking Num and Type.
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nNum:1\nMeas:Ch1\nType:NoSuchType"));
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nMeas:Ch1"));
            // Live transfer status needs its delay.
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nNum:1\nMeas:Ch1\nType:E_LIVE_XFER\nFFT:1024\nAvg:2\nSR:48000\nTrack:True"));
            // An empty quoted channel name fails even though every field is present.
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nNum:1\nMeas:\"\"\nType:E_LIVE_SPEC\nFFT:1024\nAvg:2\nSR:48000"));
        }

        [Test]
        public void GroupGetNames_ReplyNamesAreTakenOnlyWhenTheyMatchTheCount()
        {
            var cmd = new SAPICmdGroupGetNames { GroupTypeInput = SAPI_GROUP_TYPE.XFer };
            // With a single field, GetParams is one line with no separator after it.
            Assert.AreEqual("Type:" + (int)SAPI_GROUP_TYPE.XFer, cmd.GetParams);
            Assert.IsTrue(cmd.ParseParameters("Type:" + (int)SAPI_GROUP_TYPE.Spec + "\nNum:2\nMembers:\"Front\",\"Delay\"\0"));
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, cmd.GroupTypeInput);
            CollectionAssert.AreEqual(new[] { "Front", "Delay" }, cmd.GroupNamesOutput);

            // Unlike group status, where a count mismatch only drops the members, here it fails
            // the parse.
            Assert.IsFalse(new SAPICmdGroupGetNames().ParseParameters("Type:1\nNum:3\nMembers:A,B"));
        }

        [Test]
        public void MeasGetData_TransferRequestSendsItsSmoothing_SpectrumRequestItsBand()
        {
            var xfer = new SAPICmdMeasGetData { GroupTypeInput = SAPI_GROUP_TYPE.Xfer, MeasNameInput = "Ch1", MagSmoothInput = SAPI_SMOOTH.sapiSmoothOct, PhaseSmoothInput = SAPI_SMOOTH.sapiSmooth3rd, SpecBandInput = SAPI_BAND.sapiBand3rd };
            // Both requests carry every input, but the transfer request sends only the two
            // smoothing values and the spectrum request only the band; the group type decides
            // which.
            CollectionAssert.AreEqual(new[] { "Type:" + (int)SAPI_GROUP_TYPE.Xfer, "Meas:Ch1", "SmoothMag:" + (int)SAPI_SMOOTH.sapiSmoothOct, "SmoothPhs:" + (int)SAPI_SMOOTH.sapiSmooth3rd }, Lines(xfer.GetParams));

            var spec = new SAPICmdMeasGetData { GroupTypeInput = SAPI_GROUP_TYPE.Spec, MeasNameInput = "Ch1", MagSmoothInput = SAPI_SMOOTH.sapiSmoothOct, PhaseSmoothInput = SAPI_SMOOTH.sapiSmooth3rd, SpecBandInput = SAPI_BAND.sapiBand3rd };
            CollectionAssert.AreEqual(new[] { "Type:" + (int)SAPI_GROUP_TYPE.Spec, "Meas:Ch1", "Band:" + (int)SAPI_BAND.sapiBand3rd }, Lines(spec.GetParams));
        }

        [Test]
        public void MsgFactory_CreatesTheMessageOfEachCommand()
        {
            // The test checks that each id yields a message whose CommandID matches it; the id's
            // name is the failure message.
            foreach (SAPI_CMDS id in new[] { SAPI_CMDS.sapiCmdEcho, SAPI_CMDS.sapiCmdGroupGetNames, SAPI_CMDS.sapiCmdMeasGetStatus, SAPI_CMDS.sapiCmdMeasGetData,
                SAPI_CMDS.sapiCmdAvgSet, SAPI_CMDS.sapiCmdDelaySet, SAPI_CMDS.sapiCmdGeneratorSetLevel, SAPI_CMDS.sapiCmdTraceCapture })
            {
                var msg = (SAPIMsg)SAPIMsgFactory.Create((int)id);
                Assert.AreEqual((int)id, msg.CommandID, id.ToString());
            }
            Assert.IsInstanceOf<SAPICmdMeasGetStatus>(SAPIMsgFactory.Create((int)SAPI_CMDS.sapiCmdMeasGetStatus));
            // An unknown id still produces a message, with CommandID −1, rather than null.
            Assert.AreEqual(-1, ((SAPIMsg)SAPIMsgFactory.Create(999)).CommandID);
        }

        /// <summary>
        /// Builds a MeasurementMessageManager on mocks. Both Publish overloads record into
        /// Published, ignoring the marshalling action of the second. SendSmaartRequest records the
        /// id and message into Sent and reports success. IsInMode is true exactly for the modes
        /// passed to the constructor.
        /// </summary>
        private class Session
        {
            public readonly List<object> Published = new List<object>();
            public readonly List<Tuple<int, ISAPIMsg>> Sent = new List<Tuple<int, ISAPIMsg>>();
            public readonly Mock<ISAPIConnectionManager> Comm = new Mock<ISAPIConnectionManager>();
            public readonly Mock<IStateMachine> Modes = new Mock<IStateMachine>();
            public readonly MeasurementSettingsModel Settings;
            public readonly MeasurementMessageManager Manager;

            public Session(params Enum[] activeModes)
            {
                var events = new Mock<IEventAggregator>();
                events.Setup(e => e.Publish(It.IsAny<object>())).Callback<object>(Published.Add);
                events.Setup(e => e.Publish(It.IsAny<object>(), It.IsAny<Action<System.Action>>())).Callback<object, Action<System.Action>>((m, a) => Published.Add(m));
                // Sent is filled and read under the same lock, so SentOf sees a consistent list if
                // requests come from another thread.
                Comm.Setup(c => c.SendSmaartRequest(It.IsAny<int>(), It.IsAny<ISAPIMsg>(), It.IsAny<bool>()))
                    .Callback<int, ISAPIMsg, bool>((id, msg, forced) => { lock (Sent) Sent.Add(Tuple.Create(id, msg)); }).Returns(true);
                Modes.Setup(m => m.IsInMode(It.IsAny<Enum>())).Returns<Enum>(m => activeModes.Contains(m));
                Settings = new MeasurementSettingsModel(events.Object);
                Manager = new MeasurementMessageManager(events.Object, Comm.Object, Settings, Modes.Object);
            }

            public List<T> SentOf<T>()
            {
                lock (Sent) return Sent.Select(t => t.Item2).OfType<T>().ToList();
            }
        }

        [Test]
        public void MessageManager_GroupsAndChannelsAreUniqueByName_AndOnlyRealAdditionsAreAnnounced()
        {
            var s = new Session();
            var m = s.Manager;
            // The group is created first and its type set before adding, so channels added later
            // inherit Spec.
            var front = m.CreateMeasurementGroup("Front");
            front.GroupType = SAPI_GROUP_TYPE.Spec;

            Assert.IsTrue(m.AddMeasurementGroup(front));
            // Names are unique: a second "Front", a blank name and null are all refused. Only the
            // one real addition publishes MeasurementGroupAdded.
            Assert.IsFalse(m.AddMeasurementGroup(m.CreateMeasurementGroup("Front")));
            Assert.IsFalse(m.AddMeasurementGroup(m.CreateMeasurementGroup(" ")));
            Assert.IsFalse(m.AddMeasurementGroup(null));
            Assert.AreEqual(1, s.Published.OfType<MeasurementGroupAdded>().Count());

            var mic = m.CreateMeasurementParam("Mic 1");
            // A channel for an unknown group is refused. The padded name " Front " finds the
            // group, and the channel takes that group's name and type.
            Assert.IsFalse(m.AddMeasurementChannel("Rear", mic));
            Assert.IsTrue(m.AddMeasurementChannel(" Front ", mic));
            Assert.IsFalse(m.AddMeasurementChannel("Front", m.CreateMeasurementParam("Mic 1")));
            Assert.AreEqual("Front", mic.GroupName);
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, mic.GroupType);
            Assert.AreSame(mic, s.Published.OfType<MeasurementChannelAdded>().Single().MsrmtChannel);

            // Only a channel known in the group can be marked running, and only that change
            // publishes a running-status event.
            Assert.IsFalse(m.SetRunningMeasurementChannel("Front", "Mic 2", true));
            Assert.IsTrue(m.SetRunningMeasurementChannel("Front", "Mic 1", true));
            Assert.IsTrue(s.Published.OfType<MsrmtRunningStatusChangedEvent>().Single().IsPlaying);

            Assert.IsTrue(m.RemoveGroupChannels("Front"));
            // Removing the channels of a group twice returns false the second time.
            Assert.IsFalse(m.RemoveGroupChannels("Front"));
            // A null name is not checked and surfaces as a NullReferenceException.
            Assert.Throws<NullReferenceException>(() => m.FindGroupByName(null, out front));
        }

        [Test]
        public void MessageManager_ActiveGroupMustBeAKnownGroup()
        {
            var s = new Session();
            var m = s.Manager;
            m.AddMeasurementGroup(m.CreateMeasurementGroup("Front"));

            // An unknown or null name is refused and the active group stays null. A known name
            // sets only the Xfer side and publishes one change with IsSpec false.
            Assert.IsFalse(m.UpdateActiveSpecGroup("Rear"));
            Assert.IsFalse(m.UpdateActiveXferGroup(null));
            Assert.IsNull(m.ActiveSpecGroup);
            Assert.IsTrue(m.UpdateActiveXferGroup("Front"));
            Assert.AreEqual("Front", m.ActiveXferGroup.Name);
            Assert.IsNull(m.ActiveSpecGroup);
            Assert.IsFalse(s.Published.OfType<MsrmtActiveGroupChanged>().Single().IsSpec);

            // An empty name is refused. A known name sends GroupSetCurrent with that name to the
            // connection.
            Assert.IsFalse(m.SetActiveMeasGroup(SAPI_GROUP_TYPE.Spec, ""));
            Assert.IsTrue(m.SetActiveMeasGroup(SAPI_GROUP_TYPE.Spec, "Front"));
            Assert.AreEqual("Front", s.SentOf<SAPICmdGroupSetCurrent>().Single().CurrentGroupNameInOut);
        }

        [Test]
        public void MessageManager_GroupRequestsFollowTheMeasurementMode()
        {
            // The active measurement mode picks the group type requested: Spectrum asks for Spec
            // groups and ReverseXfer for Xfer. ReverseXfer also draws the Dependent data type, and
            // Spectrum the Independent one.
            var spectrum = new Session(PMMeasurementShow.Spectrum);
            spectrum.Manager.RequestMeasurementGroups();
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, spectrum.SentOf<SAPICmdGroupGetNames>().Single().GroupTypeInput);
            Assert.AreEqual((int)SAPI_CMDS.sapiCmdGroupGetNames, spectrum.Sent.Single().Item1);

            var reverse = new Session(PMMeasurementShow.ReverseXfer);
            reverse.Manager.RequestMeasurementGroups();
            Assert.AreEqual(SAPI_GROUP_TYPE.Xfer, reverse.SentOf<SAPICmdGroupGetNames>().Single().GroupTypeInput);
            Assert.AreEqual(SAPI_DATA_TYPE.Dependent, reverse.Manager.TransferDataInput);
            Assert.AreEqual(SAPI_DATA_TYPE.Independent, spectrum.Manager.TransferDataInput);

            // Status is asked for every known group, and for none when there is none.
            Assert.IsFalse(reverse.Manager.RequestAllGroupStatus());
            reverse.Manager.AddMeasurementGroup(reverse.Manager.CreateMeasurementGroup("A"));
            reverse.Manager.AddMeasurementGroup(reverse.Manager.CreateMeasurementGroup("B"));
            Assert.IsTrue(reverse.Manager.RequestAllGroupStatus());
            CollectionAssert.AreEqual(new[] { "A", "B" }, reverse.SentOf<SAPICmdGroupGetStatus>().Select(r => r.GroupNameInput));
        }

        [Test]
        public void MessageManager_AveragingIsSentAndAnnouncedOnlyWhenItChanges()
        {
            var s = new Session();
            var m = s.Manager;
            var group = m.CreateMeasurementGroup("Front");
            var current = m.Averaging;

            // A value equal to the current Averaging, or a null group, sends nothing.
            m.SendAverageVal(group, "Mic 1", current);
            m.SendAverageVal(null, "Mic 1", SAPI_AVERAGE.sapiAvgFIFO8);
            Assert.IsEmpty(s.Sent);
            m.SendAverageVal(group, "Mic 1", SAPI_AVERAGE.sapiAvgFIFO8);
            Assert.AreEqual(SAPI_AVERAGE.sapiAvgFIFO8, s.SentOf<SAPICmdAvgSet>().Single().AverageVal);

            // Setting the same average twice publishes MeasurementAveragingChanged once. Since
            // FIFO8 is now current, the later send of FIFO8 is skipped and Sent keeps its single
            // request.
            m.SetAverageVal(SAPI_GROUP_TYPE.Spec, SAPI_AVERAGE.sapiAvgFIFO8);
            m.SetAverageVal(SAPI_GROUP_TYPE.Spec, SAPI_AVERAGE.sapiAvgFIFO8);
            Assert.AreEqual(1, s.Published.OfType<MeasurementAveragingChanged>().Count());
            m.SendAverageVal(group, "Mic 1", SAPI_AVERAGE.sapiAvgFIFO8);
            Assert.AreEqual(1, s.Sent.Count);
        }

        [Test]
        public void MessageManager_ConnectsOnlyToAKnownApplication_AndLeavingMeasurementResetsTheSession()
        {
            var s = new Session();
            var m = s.Manager;
            s.Comm.Setup(c => c.OpenSmaartComm(It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<int>())).Returns(true);

            // With no application endpoint known, connecting fails before OpenSmaartComm is
            // called. The default-data step then changes no mode while the connection is closed.
            Assert.IsFalse(m.ConnectAndStartCommunication());
            s.Comm.Verify(c => c.OpenSmaartComm(It.IsAny<IPAddress>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never());
            s.Settings.IsConnectionClosed = true;
            m.GetSmaartDefualtData();
            s.Modes.Verify(x => x.ChangeMode(It.IsAny<Enum>()), Times.Never());

            s.Settings.AppEndPoint = new IPEndPoint(IPAddress.Loopback, 4000);
            // Once an endpoint is set, connecting opens the connection with its address and port
            // and marks the settings open. The default-data step then enters the Connected mode.
            Assert.IsTrue(m.ConnectAndStartCommunication());
            s.Comm.Verify(c => c.OpenSmaartComm(IPAddress.Loopback, 4000, 40));
            Assert.IsFalse(s.Settings.IsConnectionClosed);
            m.GetSmaartDefualtData();
            s.Modes.Verify(x => x.ChangeMode(PMMsrmtConnectionStatus.Connected));
            m.AddMeasurementGroup(m.CreateMeasurementGroup("Front"));
            m.UpdateActiveSpecGroup("Front");

            var leaveOther = new Mock<IModeLeavingMessage>();
            leaveOther.Setup(x => x.CallingMode).Returns(PMMainWorkflow.Tuning);
            // Leaving any mode other than Measurement leaves the connection open.
            m.Handle(leaveOther.Object);
            s.Comm.Verify(c => c.CloseSmaartComm(), Times.Never());

            var leave = new Mock<IModeLeavingMessage>();
            leave.Setup(x => x.CallingMode).Returns(PMMainWorkflow.Measurement);
            // Leaving Measurement closes the connection, marks it closed and drops all groups and
            // the active group. It also publishes a panel reset flagged as leaving measurement.
            m.Handle(leave.Object);
            s.Comm.Verify(c => c.CloseSmaartComm(), Times.Once());
            Assert.IsTrue(s.Settings.IsConnectionClosed);
            CollectionAssert.IsEmpty(m.MsrmtGroups);
            Assert.IsNull(m.ActiveSpecGroup);
            Assert.IsTrue(s.Published.OfType<ResetMsrmtControlPanel>().Single().IsExitingMsrmtMode);
        }

        [Test]
        public void SettingsModel_FileClearForgetsTheApplicationEndPoint_NullIsIgnored()
        {
            var settings = new MeasurementSettingsModel(new EventAggregator());
            var endPoint = new IPEndPoint(IPAddress.Loopback, 4000);
            settings.AppEndPoint = endPoint;
            // Assigning null is ignored, so the earlier endpoint stays.
            settings.AppEndPoint = null;
            Assert.AreSame(endPoint, settings.AppEndPoint);
            settings.StoredAppEndPoint = endPoint;

            // Clearing the file replaces the endpoint with address 0 and port 0 instead of null,
            // and forgets the stored endpoint.
            settings.Handle(new FileClearEvent());
            Assert.AreEqual(new IPAddress(0), settings.AppEndPoint.Address);
            Assert.AreEqual(0, settings.AppEndPoint.Port);
            Assert.IsNull(settings.StoredAppEndPoint);
        }

        /// <summary>
        /// Reads the 8-byte frame header, checks that its first int equals the fixed marker every
        /// frame starts with, and uses the second int as the body length. Only the body is
        /// returned, so its offsets start at the message's own fields.
        /// </summary>
        private static byte[] ReadPacket(NetworkStream stream)
        {
            var header = ReadExactly(stream, 8);
            Assert.AreEqual(0x4164616D, BitConverter.ToInt32(header, 0));
            return ReadExactly(stream, BitConverter.ToInt32(header, 4));
        }

        /// <summary>
        /// A stream Read may return fewer bytes than asked for, so this loops until count bytes are
        /// in. A zero return means the peer closed, which fails the test. The stream's ReadTimeout
        /// bounds each wait.
        /// </summary>
        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var data = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(data, read, count - read);
                Assert.Greater(n, 0, "the connection closed");
                read += n;
            }
            return data;
        }

        /// <summary>
        /// The body starts with six ints: header version 1, API version 1, message id 7, the
        /// command, error 0 and the parameter byte length. After the text comes the block count,
        /// written only when above zero, then each block's type, byte length (4 per float) and
        /// values. The count is written independently of the blocks, so a caller can make a reply
        /// announce blocks it lacks.
        /// </summary>
        private static byte[] Reply(int commandId, string parameters, int blockCount, params Tuple<int, float[]>[] blocks)
        {
            var body = new List<byte>();
            var text = Encoding.UTF8.GetBytes(parameters);
            foreach (var field in new[] { 1, 1, 7, commandId, 0, text.Length })
                body.AddRange(BitConverter.GetBytes(field));
            body.AddRange(text);
            if (blockCount > 0)
                body.AddRange(BitConverter.GetBytes(blockCount));
            foreach (var block in blocks)
            {
                body.AddRange(BitConverter.GetBytes(block.Item1));
                body.AddRange(BitConverter.GetBytes(block.Item2.Length * 4));
                foreach (var value in block.Item2)
                    body.AddRange(BitConverter.GetBytes(value));
            }
            // The frame puts the marker and the body length in front of the body, matching what
            // ReadPacket expects.
            var packet = new List<byte>(BitConverter.GetBytes(0x4164616D));
            packet.AddRange(BitConverter.GetBytes(body.Count));
            packet.AddRange(body);
            return packet.ToArray();
        }

        [Test]
        public void ConnectionManager_FramesRequestsOneAtATime_DecodesRepliesWithTheirDataBlocks_AndResendsAfterATruncatedReply()
        {
            var published = new List<object>();
            var events = new Mock<IEventAggregator>();
            events.Setup(e => e.Publish(It.IsAny<object>())).Callback<object>(m => { lock (published) published.Add(m); });
            Func<List<MsrmtMsgReceived>> received = () => { lock (published) return published.OfType<MsrmtMsgReceived>().ToList(); };

            var application = new TcpListener(IPAddress.Loopback, 0);
            application.Start();
            var manager = new SAPIConnectionManager(events.Object);
            try
            {
                // Any port the listener got works; the third argument is passed as the test gives
                // it.
                Assert.IsTrue(manager.OpenSmaartComm(IPAddress.Loopback, ((IPEndPoint)application.LocalEndpoint).Port, 20));
                using (var client = application.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 5000;

                    // The session opens with an echo: header version, API version, message id,
                    // command, error, parameter size with its terminating zero, parameters.
                    var echo = ReadPacket(stream);
                    // The first request carries message id 0. The parameter size is 10: nine bytes
                    // of text plus the terminating NUL.
                    CollectionAssert.AreEqual(new[] { 1, 1, 0, (int)SAPI_CMDS.sapiCmdEcho, 0, 10 }, Enumerable.Range(0, 6).Select(i => BitConverter.ToInt32(echo, 4 * i)));
                    Assert.AreEqual("test:test\0", Encoding.UTF8.GetString(echo, 24, echo.Length - 24));

                    // The next request waits until the application has replied.
                    manager.SendSmaartRequest((int)SAPI_CMDS.sapiCmdGroupGetNames, new SAPICmdGroupGetNames { GroupTypeInput = SAPI_GROUP_TYPE.Spec });
                    // The request was queued behind the unanswered echo, so nothing arrives within
                    // 300 ms.
                    Thread.Sleep(300);
                    Assert.IsFalse(stream.DataAvailable);

                    // The reply need not match the pending request's command: any valid reply
                    // releases the next request and is published as received.
                    var reply = Reply((int)SAPI_CMDS.sapiCmdMeasGetData, "Group:G\nNum:1\nMeas:Ch1\nType:E_LIVE_SPEC\nFFT:1024\nAvg:2\nSR:48000\0", 2,
                        Tuple.Create((int)SAPI_DATA_TYPE.sapiDataFreq, new[] { 100f, 1000f }),
                        Tuple.Create((int)SAPI_DATA_TYPE.sapiDataMag, new[] { -3f, 0.5f }));
                    stream.Write(reply, 0, reply.Length);

                    var request = ReadPacket(stream);
                    // The released request carries message id 1, so ids rise with each request
                    // sent.
                    Assert.AreEqual(1, BitConverter.ToInt32(request, 8));
                    Assert.AreEqual((int)SAPI_CMDS.sapiCmdGroupGetNames, BitConverter.ToInt32(request, 12));
                    var data = (SAPICmdMeasGetData)received().Single().Message;
                    Assert.IsInstanceOf<LiveSpecMeasData>(data.MeaDataOutput);
                    CollectionAssert.AreEqual(new[] { SAPI_DATA_TYPE.sapiDataFreq, SAPI_DATA_TYPE.sapiDataMag }, data.OutputBlocks.Select(b => b.DataType));
                    CollectionAssert.AreEqual(new[] { -3f, 0.5f }, data.OutputBlocks[1].Data);

                    // A reply whose blocks run past its end is dropped and the last request goes again.
                    var truncated = Reply((int)SAPI_CMDS.sapiCmdGroupGetNames, "Type:1\nNum:1\nMembers:A\0", 1);
                    stream.Write(truncated, 0, truncated.Length);
                    var resent = ReadPacket(stream);
                    // The resent request gets the next id, 2, while keeping the same command.
                    Assert.AreEqual(2, BitConverter.ToInt32(resent, 8));
                    Assert.AreEqual((int)SAPI_CMDS.sapiCmdGroupGetNames, BitConverter.ToInt32(resent, 12));

                    // Values between zero and 1e-5 make the whole reply invalid; an unknown command too.
                    var tiny = Reply((int)SAPI_CMDS.sapiCmdMeasGetData, "Group:G\nNum:1\nMeas:Ch1\nType:E_LIVE_SPEC\nFFT:1024\nAvg:2\nSR:48000\0", 1,
                        Tuple.Create((int)SAPI_DATA_TYPE.sapiDataMag, new[] { 0.000001f }));
                    // Neither the tiny-value reply nor the unknown-command reply is published.
                    stream.Write(tiny, 0, tiny.Length);
                    var unknown = Reply(999, "\0", 0);
                    stream.Write(unknown, 0, unknown.Length);
                    var names = Reply((int)SAPI_CMDS.sapiCmdGroupGetNames, "Type:1\nNum:1\nMembers:\"Front\"\0", 0);
                    Thread.Sleep(300);
                    stream.Write(names, 0, names.Length);
                    for (int wait = 0; wait < 100 && received().Count < 2; wait++)
                        Thread.Sleep(50);
                    CollectionAssert.AreEqual(new[] { "Front" }, ((SAPICmdGroupGetNames)received().Last().Message).GroupNamesOutput);
                    // Two messages were published in all: the first data reply and this names
                    // reply.
                    Assert.AreEqual(2, received().Count);
                }
            }
            finally
            {
                // Closing runs even when an assertion failed, and it publishes exactly one
                // connection status message with IsConnected false.
                manager.CloseSmaartComm();
                application.Stop();
            }
            lock (published)
                Assert.IsFalse(published.OfType<PMMsrmtConnectionStatusMsg>().Single().IsConnected);
        }

        /// <summary>Connects a connection manager to a listening application, reads the echo that opens the session, then talks.</summary>
        private static void Connect(Action<SAPIConnectionManager, NetworkStream, List<object>> talk)
        {
            var published = new List<object>();
            var events = new Mock<IEventAggregator>();
            events.Setup(e => e.Publish(It.IsAny<object>())).Callback<object>(m => { lock (published) published.Add(m); });
            var application = new TcpListener(IPAddress.Loopback, 0);
            application.Start();
            var manager = new SAPIConnectionManager(events.Object);
            try
            {
                Assert.IsTrue(manager.OpenSmaartComm(IPAddress.Loopback, ((IPEndPoint)application.LocalEndpoint).Port, 20));
                using (var client = application.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    // The opening echo is read and discarded, so talk starts with the session
                    // already open.
                    ReadPacket(stream);
                    talk(manager, stream, published);
                }
            }
            finally
            {
                manager.CloseSmaartComm();
                application.Stop();
            }
        }

        [Test]
        public void ConnectionManager_AReplyThatArrivesInTwoPartsIsReadWhole()
        {
            Connect((manager, stream, published) =>
            {
                var reply = Reply((int)SAPI_CMDS.sapiCmdGroupGetNames, "Type:1\nNum:2\nMembers:\"Front\",\"Delay\"\0", 0);
                // The first 20 bytes end inside the body's fixed fields; the 300 ms gap makes the
                // two parts arrive separately, yet only one decoded message results.
                stream.Write(reply, 0, 20);
                Thread.Sleep(300);
                stream.Write(reply, 20, reply.Length - 20);
                Func<SAPICmdGroupGetNames> names = () => { lock (published) return published.OfType<MsrmtMsgReceived>().Select(r => r.Message).OfType<SAPICmdGroupGetNames>().FirstOrDefault(); };
                for (int wait = 0; wait < 100 && names() == null; wait++)
                    Thread.Sleep(50);
                CollectionAssert.AreEqual(new[] { "Front", "Delay" }, names()?.GroupNamesOutput);
            });
        }

        [Test]
        public void ConnectionManager_ARequestNamingAChannelWithAccentsIsSentWhole()
        {
            Connect((manager, stream, published) =>
            {
                // The echo reply releases the queue, so the delay request is written next.
                var echo = Reply((int)SAPI_CMDS.sapiCmdEcho, "test:test\0", 0);
                stream.Write(echo, 0, echo.Length);
                var find = new SAPICmdDelayFind { MeasNameInput = "B\u00fchne S\u00fcd" };
                manager.SendSmaartRequest(find.CommandID, find);

                var request = ReadPacket(stream);
                // The size field counts UTF-8 bytes, not characters, plus one for the NUL. Each ü
                // takes two bytes, so the field exceeds the character count by three.
                Assert.AreEqual(Encoding.UTF8.GetByteCount(find.GetParams) + 1, BitConverter.ToInt32(request, 20));
                Assert.AreEqual(find.GetParams + "\0", Encoding.UTF8.GetString(request, 24, request.Length - 24));
            });
        }

        [Test]
        public void FindDelay_RequestNamesTheMeasurement_TheReplyGivesItsDelay()
        {
            var session = new Session();
            session.Manager.FindDelay("Mic 1");
            var request = session.SentOf<SAPICmdDelayFind>().Single();
            // The request carries only the measurement name.
            CollectionAssert.AreEqual(new[] { "Meas:Mic 1" }, Lines(request.GetParams));
            Assert.AreEqual((int)SAPI_CMDS.sapiCmdDelayFind, request.CommandID);

            var reply = new SAPICmdDelayFind();
            Assert.IsTrue(reply.ParseParameters("Meas:\"Mic 1\"\r\nDelay:12.5\0"));
            Assert.AreEqual("Mic 1", reply.MeasNameInput);
            Assert.AreEqual(12.5f, reply.DelayOutput);
            // A delay that is not a number fails the parse.
            Assert.IsFalse(new SAPICmdDelayFind().ParseParameters("Meas:Mic 1\r\nDelay:soon"));
            Assert.IsFalse(new SAPICmdDelayFind().ParseParameters("Meas:Mic 1\r\nDelay:1\r\n"), "a trailing line break is a third line");
        }
    }
}
