using System;
using System.Linq;
using Foundation;
using Measurement;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class MeasurementTests
    {
        private static string[] Lines(string parameters)
        {
            return parameters.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Test]
        public void AvgSet_RequestCarriesNumbers_AndItsReplyIsReadBack()
        {
            var cmd = new SAPICmdAvgSet { GroupType = SAPI_GROUP_TYPE.XFer, MeasName = "Ch1", AverageVal = SAPI_AVERAGE.sapiAvgFIFO4 };

            CollectionAssert.AreEqual(new[] { "Type:" + (int)SAPI_GROUP_TYPE.XFer, "Meas:Ch1", "Avg:" + (int)SAPI_AVERAGE.sapiAvgFIFO4 }, Lines(cmd.GetParams));
            Assert.AreEqual((int)SAPI_CMDS.sapiCmdAvgSet, cmd.CommandID);

            var reply = new SAPICmdAvgSet();
            Assert.IsTrue(reply.ParseParameters("Type:" + (int)SAPI_GROUP_TYPE.Spec + "\r\nMeas:\"Mic 2\"\r\nAvg:sapiAvgSlow\0"));
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, reply.GroupType);
            Assert.AreEqual("Mic 2", reply.MeasName);
            Assert.AreEqual(SAPI_AVERAGE.sapiAvgSlow, reply.AverageVal);
        }

        [Test]
        public void AvgSet_EmptyReplySucceeds_NullOrIncompleteReplyFails()
        {
            var cmd = new SAPICmdAvgSet { MeasName = "Ch1" };
            Assert.IsTrue(cmd.ParseParameters(string.Empty));
            Assert.AreEqual("Ch1", cmd.MeasName);
            Assert.IsFalse(cmd.ParseParameters(null));

            // The name is stored before the missing average fails the reply.
            Assert.IsFalse(cmd.ParseParameters("Type:1\nMeas:Ch9"));
            Assert.AreEqual("Ch9", cmd.MeasName);
            Assert.IsFalse(new SAPICmdAvgSet().ParseParameters("Meas:Ch1\nAvg:1"));
        }

        [Test]
        public void GroupGetStatus_ReplyListsChannelsAndRunningChannels()
        {
            var cmd = new SAPICmdGroupGetStatus { GroupTypeInput = SAPI_GROUP_TYPE.XFer, GroupNameInput = "G" };
            CollectionAssert.AreEqual(new[] { "Type:" + (int)SAPI_GROUP_TYPE.XFer, "Group:G" }, Lines(cmd.GetParams));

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
            Assert.IsTrue(cmd.ParseParameters("Group:G\nType:1\nNum:3\nMembers:A,B\nRunning:A"));
            CollectionAssert.IsEmpty(cmd.Channels);
            CollectionAssert.AreEqual(new[] { "A" }, cmd.RunningChannels);

            Assert.IsFalse(new SAPICmdGroupGetStatus().ParseParameters("Group:G\nType:1\nNum:1\nMembers:A\nRunning:A,B"));
            Assert.IsFalse(new SAPICmdGroupGetStatus().ParseParameters("Group:G\nType:1\nNum:1\nMembers:A"));
            Assert.IsFalse(new SAPICmdGroupGetStatus().ParseParameters("Group:G\nType:1\nNum:x\nMembers:A\nRunning:A"));
        }

        [Test]
        public void MeasGetStatus_ReplyTypeChoosesTheStatusThatIsParsed()
        {
            var cmd = new SAPICmdMeasGetStatus();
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
            Assert.IsTrue(spec.ParseParameters("Group:G\nNum:1\nMeas:Ch2\nType:E_LIVE_SPEC\nFFT:1024\nAvg:2\nSR:x"));
            Assert.IsInstanceOf<LiveSpecMeasStatus>(spec.MeaStatusOutput);
            Assert.IsNotInstanceOf<ILiveXferMeasStatus>(spec.MeaStatusOutput);
            Assert.AreEqual(0, ((ILiveMeasStatus)spec.MeaStatusOutput).SampleRate);
        }

        [Test]
        public void MeasGetStatus_UnreadableTypeOrMissingFieldsFail()
        {
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nNum:1\nMeas:Ch1\nType:NoSuchType"));
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nMeas:Ch1"));
            // Live transfer status needs its delay.
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nNum:1\nMeas:Ch1\nType:E_LIVE_XFER\nFFT:1024\nAvg:2\nSR:48000\nTrack:True"));
            Assert.IsFalse(new SAPICmdMeasGetStatus().ParseParameters("Group:G\nNum:1\nMeas:\"\"\nType:E_LIVE_SPEC\nFFT:1024\nAvg:2\nSR:48000"));
        }

        [Test]
        public void GroupGetNames_ReplyNamesAreTakenOnlyWhenTheyMatchTheCount()
        {
            var cmd = new SAPICmdGroupGetNames { GroupTypeInput = SAPI_GROUP_TYPE.XFer };
            Assert.AreEqual("Type:" + (int)SAPI_GROUP_TYPE.XFer, cmd.GetParams);
            Assert.IsTrue(cmd.ParseParameters("Type:" + (int)SAPI_GROUP_TYPE.Spec + "\nNum:2\nMembers:\"Front\",\"Delay\"\0"));
            Assert.AreEqual(SAPI_GROUP_TYPE.Spec, cmd.GroupTypeInput);
            CollectionAssert.AreEqual(new[] { "Front", "Delay" }, cmd.GroupNamesOutput);

            Assert.IsFalse(new SAPICmdGroupGetNames().ParseParameters("Type:1\nNum:3\nMembers:A,B"));
        }

        [Test]
        public void MsgFactory_CreatesTheMessageOfEachCommand()
        {
            foreach (SAPI_CMDS id in new[] { SAPI_CMDS.sapiCmdEcho, SAPI_CMDS.sapiCmdGroupGetNames, SAPI_CMDS.sapiCmdMeasGetStatus, SAPI_CMDS.sapiCmdMeasGetData,
                SAPI_CMDS.sapiCmdAvgSet, SAPI_CMDS.sapiCmdDelaySet, SAPI_CMDS.sapiCmdGeneratorSetLevel, SAPI_CMDS.sapiCmdTraceCapture })
            {
                var msg = (SAPIMsg)SAPIMsgFactory.Create((int)id);
                Assert.AreEqual((int)id, msg.CommandID, id.ToString());
            }
            Assert.IsInstanceOf<SAPICmdMeasGetStatus>(SAPIMsgFactory.Create((int)SAPI_CMDS.sapiCmdMeasGetStatus));
            Assert.AreEqual(-1, ((SAPIMsg)SAPIMsgFactory.Create(999)).CommandID);
        }
    }
}
