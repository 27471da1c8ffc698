using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Ixtezo.Sycle.Tests.Window;

namespace Ixtezo.Sycle.Tests
{
	public class MainWindowTests : IDisposable
	{
		public MainWindowTests()
		{
			// A rider who has been through the Configuration dialog, and the stand-in's devices paired.
			Settings.Reset();
			// Devices 3902, 11031 and 7213 are written as the paired heart rate monitor, cadence
			// sensor and trainer before any Form1 is made.
			File.WriteAllText(Configuration.FileName, "<Sycle.Configuration><Devices>"
				+ "<HeartRateMonitor><DeviceNumber>3902</DeviceNumber><TransmissionType>1</TransmissionType></HeartRateMonitor>"
				+ "<Cadence><DeviceNumber>11031</DeviceNumber><TransmissionType>1</TransmissionType></Cadence>"
				+ "<Trainer><DeviceNumber>7213</DeviceNumber><TransmissionType>5</TransmissionType></Trainer>"
				+ "</Devices><UserConfiguration /></Sycle.Configuration>");
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", null);
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", null);
		}

		[Fact]
		public void WithoutAStickThePanelSaysSoAndPairAndConnectStayDisabledAndAFailingProbeCloses()
		{
			// With "0" sticks, the window must report no dongle and keep Pair and Connect
			// disabled.
			Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", "0");
			using (var form = new Form1())
			{
				form.Show();
				Assert.Equal("Sycle - V" + Application.ProductVersion, form.Text);
				var panel = Get<Panel>(form, "mPanel");
				// Detection finishes only while messages are pumped, so the panel is polled until
				// it holds the single label.
				Assert.True(Wait.For(() => panel.Controls.Count == 1 && panel.Controls[0] is Label));
				Assert.StartsWith("No ANT+ dongle detected.", panel.Controls[0].Text);
				Assert.False(Get<Button>(form, "mPairBtn").Enabled);
				Assert.False(Get<Button>(form, "mConnectBtn").Enabled);
				Close(form);
			}
			// The ANT library fails at the start: the window says so and closes.
			Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", "x");
			using (var form = new Form1())
			{
				// Answer clicks OK on the message box that shows while the form opens; the form
				// then disposes itself.
				Answer(() => form.Show(), box => Click(box, "OK"));
				Assert.True(Wait.For(() => form.IsDisposed));
			}
		}

		[Fact]
		public void ConnectReachesTheTrainerMarksADroppedSensorAndCloseEndsTheConnection()
		{
			// The hrm entry carries ":2" and is the sensor later seen as dropped, while the
			// cadence sensor stays up.
			Environment.SetEnvironmentVariable("ANT_STANDIN_SENSORS", "trainer,cadence,hrm:2");
			using (var form = new Form1())
			{
				form.Show();
				var connect = Get<Button>(form, "mConnectBtn");
				Assert.True(Wait.For(() => connect.Enabled));
				// Connect fails (the stick is gone): the indicator thread ends.
				Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", "0");
				Answer(() => connect.PerformClick(), box => Click(box, "OK"));
				Assert.True(Wait.For(() => !Get<Thread>(form, "mActivityThread").IsAlive));
				// Clearing the variable brings the stick back, so Connect is enabled again and can
				// succeed.
				Environment.SetEnvironmentVariable("ANT_STANDIN_STICKS", null);
				Assert.True(Wait.For(() => connect.Enabled));
				connect.PerformClick();
				Assert.Equal("Close", connect.Text);
				// After a working Connect the button reads Close, and Calibrate turns on once the
				// trainer is reached.
				Assert.True(Wait.For(() => Get<Button>(form, "mCalibrate").Enabled));
				Assert.True(Form1.CanStart());
				Assert.True(Wait.For(() => Get<bool>(form, "mHeartRateMonitorCommunicationDropped")));
				Assert.False(Get<bool>(form, "mCadenceSensorCommunicationDropped"));

				// A second click ends the connection, and Pair is enabled again.
				connect.PerformClick();
				Assert.Equal("Connect", connect.Text);
				Assert.True(Get<Button>(form, "mPairBtn").Enabled);
				Close(form);
			}
		}
	}
}
