using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Ixtezo.Sycle.Tests.Window;

namespace Ixtezo.Sycle.Tests
{
    /// <summary>
    /// The Pair dialog against the ANT stick stand-in (stubs/ANT_Managed_Library), driven through its
    /// buttons while it is shown as a dialog.
    /// </summary>
    public class PairingTests : IDisposable
    {
        public PairingTests()
        {
            // Loads the static pairing fields from the just-reset settings before each test.
            Settings.Reset();
            PairDevices.ReadPairingData();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", null);
            Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", null);
            Utils.Simulation = false;
        }

        [Fact]
        public void FindsTheStickAndAllThreeSensorsAndOkSavesThePairing()
        {
            ShowDialog(form =>
            {
                // Each found sensor adds a '!' to the status, so three marks plus non-zero labels
                // mean all three sensors are reporting.
                Assert.True(Wait.For(() => Text(form, "mStatus").Count(c => c == '!') == 3 && Text(form, "mHrmLbl") != "0 BPM"
                    && Text(form, "mPowerLbl") != "0 Watts" && Text(form, "mCadenceLbl") != "0 RPM"));
                // 0x2B17, 0x0F3E and 0x1C2D are 11031, 3902 and 7213, the device numbers
                // MainWindowTests writes as paired.
                Assert.Equal("Cadence Sensor: Found @ 0x2B17/0x01!\r\nHeart Rate Monitor: Found @ 0x0F3E/0x01!\r\n"
                    + "Fitness Equipment: Found @ 0x1C2D/0x05!", Text(form, "mStatus"));
                Assert.Equal("Ant Version: SIMUSB1.00\r\nSerial Number: 3870000\r\nMax Channels: 8\r\nMax Networks: 3\r\n", Text(form, "mAntDeviceDetails"));
                Assert.Equal("200 Watts", Text(form, "mPowerLbl"));
                Assert.Equal("90 RPM", Text(form, "mCadenceLbl"));
                // Speed is only checked within 10..40, not as a fixed value.
                Assert.InRange(double.Parse(Text(form, "mSpeedLbl").Split(' ')[0]), 10, 40);
                Click(form, "OK");
            });

            // The fields are cleared so the asserts below see only what ReadPairingData reloads
            // from what OK saved; here it returns true.
            PairDevices.mCadencePairingInfo = PairDevices.mHrmPairingInfo = PairDevices.mFitnessEquipPairingInfo = null;
            Assert.True(PairDevices.ReadPairingData());
            Assert.Equal(0x2B17, PairDevices.mCadencePairingInfo.DeviceNumber);
            Assert.Equal(1, PairDevices.mCadencePairingInfo.TransmissionType);
            Assert.Equal(0x0F3E, PairDevices.mHrmPairingInfo.DeviceNumber);
            Assert.Equal(1, PairDevices.mHrmPairingInfo.TransmissionType);
            Assert.Equal(0x1C2D, PairDevices.mFitnessEquipPairingInfo.DeviceNumber);
            Assert.Equal(5, PairDevices.mFitnessEquipPairingInfo.TransmissionType);
        }

        [Fact]
        public void SimulationPairsTheCadenceSensorOfTheTestDataFile()
        {
            Utils.Simulation = true;
            ShowDialog(form =>
            {
                // The file's event time and revolution count both roll over within its first pages.
                var cadences = new List<string>();
                // The condition never holds, so this samples the cadence label about every 20 ms
                // for 2.5 s while messages are pumped.
                Wait.For(() => { cadences.Add(Text(form, "mCadenceLbl")); return false; }, 2500);
                Assert.StartsWith("Cadence Sensor: Found @ 0x1234/0x01!", Text(form, "mStatus"));
                Assert.Contains(cadences, c => c != "0 RPM");
                // Every non-zero reading must lie within 80..96, across the roll-overs named
                // above.
                Assert.All(cadences.Where(c => c != "0 RPM"), c => Assert.InRange(double.Parse(c.Split(' ')[0]), 80, 96));
                Click(form, "OK");
            });

            // ReadPairingData returns false here, yet the cadence device number is 4660, which is
            // the 0x1234 shown in the status.
            Assert.False(PairDevices.ReadPairingData());
            Assert.Equal(4660, PairDevices.mCadencePairingInfo.DeviceNumber);
            Assert.Equal(1, PairDevices.mCadencePairingInfo.TransmissionType);
        }

        [Fact]
        public void WithoutAStickTheDialogSaysNoDeviceWasFound()
        {
            Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", "0");
            ShowDialog(form =>
            {
                Assert.StartsWith("No ANT+ devices found.", Text(form, "mStatus"));
                Click(form, "Cancel");
            });
        }

        [Fact]
        public void ASensorOutOfRangeIsNotFoundAndCancelSavesNothing()
        {
            Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer,hrm");
            ShowDialog(form =>
            {
                // After two sensors show, one more second passes so a cadence sensor found late
                // would still appear before the check.
                Assert.True(Wait.For(() => Text(form, "mStatus").Count(c => c == '!') == 2));
                Wait.For(() => false, 1000);
                Assert.StartsWith("Cadence Sensor: \r\nHeart Rate Monitor: Found", Text(form, "mStatus"));
                Click(form, "Cancel");
            });

            // After Cancel, ReadPairingData returns false and the device numbers stay at 0.
            Assert.False(PairDevices.ReadPairingData());
            Assert.Equal(0, PairDevices.mHrmPairingInfo.DeviceNumber);
            Assert.Equal(0, PairDevices.mFitnessEquipPairingInfo.DeviceNumber);
        }

        [Fact]
        public void ClosingFromTheTitleBarStopsTheScan()
        {
            PairDevices dialog = null;
            ShowDialog(form =>
            {
                dialog = (PairDevices)form;
                Assert.True(Wait.For(() => Text(form, "mStatus").Contains("!")));
                // The form is closed directly rather than through a button; the scan must then
                // signal mStopped within 5 s.
                form.Close();
            });
            Assert.True(Get<ManualResetEvent>(dialog, "mStopped").WaitOne(5000));
        }

        /// <summary>
        /// Shows a new Pair dialog and runs script once it is shown; the script ends with a button click.
        /// </summary>
        static void ShowDialog(Action<Form> script)
        {
            using (var form = new PairDevices())
            {
                // ShowDialog blocks in a modal loop, but Answer's timer still fires there and runs
                // script on the dialog; using disposes it afterwards.
                Answer(() => form.ShowDialog(), script);
            }
        }

        static string Text(Form form, string control)
        {
            // Find searches nested controls too and takes the first match; a missing name throws
            // instead of returning null.
            return form.Controls.Find(control, true)[0].Text;
        }
    }
}
