using System;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;
using Moq;
using NetworkSynchronization;
using NUnit.Framework;

namespace PMShell.Tests
{
    [TestFixture]
    public class NetworkSynchronizationTests
    {
        Mock<IPMToolsRibbonViewModel> _tools;
        Func<Type, string, object> _getInstance;

        [SetUp]
        public void HandTheToolsRibbonOut()
        {
            _tools = new Mock<IPMToolsRibbonViewModel>();
            _getInstance = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IPMToolsRibbonViewModel) ? _tools.Object : null;
        }

        [TearDown]
        public void Restore()
        {
            IoC.GetInstance = _getInstance;
        }

        [Test]
        public void TheFirmwareUpdateIsOfferedForTheDeviceWithTheMostSevereProblemOnly()
        {
            var ncm = new Mock<INodeAggregator>();
            ushort address = 12;
            ncm.Setup(n => n.CheckFirmware(out address)).Returns(FirmwareStatus.Flash);
            var verification = new PMGoOnlineVerificationManager(ncm.Object, new Mock<IPMNodeCollectionManager>().Object);

            verification.CheckIfFirmwareAllowsUsOnline();
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.Is<string>(m => m.Contains("12"))), Times.Once());

            ushort none = 0;
            ncm.Setup(n => n.CheckFirmware(out none)).Returns(FirmwareStatus.Unknown);
            verification.CheckIfFirmwareAllowsUsOnline();
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.IsAny<string>()), Times.Once());
        }

        [Test]
        public void ADeviceIsOfferedTheFirmwareUpdateOnlyWhenItNeedsOne()
        {
            var pmNcm = new Mock<IPMNodeCollectionManager>();
            pmNcm.Setup(n => n.IsFirmwareUpdateRequired(7)).Returns(true);
            var verification = new PMGoOnlineVerificationManager(new Mock<INodeAggregator>().Object, pmNcm.Object);

            verification.CheckFirmwareStatus(8);
            verification.CheckFirmwareStatus(7);

            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.Is<string>(m => m.Contains("7"))), Times.Once());
            _tools.Verify(t => t.ShowFirmwareUpdateWithMessage(It.IsAny<string>()), Times.Once());
        }

        [Test]
        public void ADeviceCheckedOutsideItsCheckStateFailsAndStillNeedsItsParameters()
        {
            var node = new Mock<INode>().Object;
            using (var early = new CheckDeviceState(node))
            using (var due = new CheckDeviceState(node))
            {
                due.DeviceStateAttr.DeviceState = DeviceStateEnum.CHECK_STATE;
                early.Start();
                due.Start();
                Assert.That(early.Wait(5000) && due.Wait(5000), Is.True);

                Assert.That(early.Result.Single().Code, Is.EqualTo(ThreadedActionResult.Codes.DeviceCheckFailed));
                Assert.That(early.IsError, Is.True);
                Assert.That(due.IsError, Is.False);
                Assert.That(new[] { early.DeviceStateAttr.DeviceState, due.DeviceStateAttr.DeviceState },
                    Is.EqualTo(new[] { DeviceStateEnum.NEEDS_PARAMETER_SYNC, DeviceStateEnum.NEEDS_PARAMETER_SYNC }));
            }
            Assert.Throws<ArgumentNullException>(() => new CheckDeviceState(null));
        }
    }
}
