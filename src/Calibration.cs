using System;
using System.Windows.Forms;

using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle
{
    /// <summary>
    /// Asks the connected trainer for its calibration (zero offset and spin-down) and shows the
    /// result it sends back, or that none came within mTimer's interval.
    /// </summary>
    public partial class Calibration : Form
    {
        private readonly EquipmentCollection mEquipmentCollection;

        public Calibration(EquipmentCollection equipmentCollection)
        {
            InitializeComponent();
            mEquipmentCollection = equipmentCollection;
            mEquipmentCollection.CalibrationReceived += OnCalibrationReceived;
        }

        protected override void OnClosed(EventArgs e)
        {
            mEquipmentCollection.CalibrationReceived -= OnCalibrationReceived;
            mTimer.Stop();
            base.OnClosed(e);
        }

        private void OnCalibrate(object sender, EventArgs e)
        {
            if (mEquipmentCollection.RequestCalibration())
            {
                mCalibrateBtn.Enabled = false;
                mResult.Text = "Waiting for the trainer's calibration...";
                mTimer.Start();
            }
            else
            {
                mResult.Text = "The trainer is not connected.";
            }
        }

        private void OnTimeout(object sender, EventArgs e)
        {
            mTimer.Stop();
            mCalibrateBtn.Enabled = true;
            mResult.Text = "No calibration result came from the trainer.";
        }

        private delegate void CalibrationReceivedDelegate(object sender, FitnessEquipment.CalibrationResult e);
        private void OnCalibrationReceived(object sender, FitnessEquipment.CalibrationResult e)
        {
            if (InvokeRequired)
            {
                Invoke(new CalibrationReceivedDelegate(OnCalibrationReceived), new object[] { sender, e });
            }
            else
            {
                mTimer.Stop();
                mCalibrateBtn.Enabled = true;
                mResult.Text = "Zero offset: " + (e.ZeroOffset.HasValue ? e.ZeroOffset.ToString() : "not done")
                    + "\r\nSpin-down time: " + (e.SpinDownTime.HasValue ? e.SpinDownTime + " ms" : "not done")
                    + "\r\nTemperature: " + (e.Temperature.HasValue ? string.Format("{0:0.0} {1}", UserConfiguration.Temperature(e.Temperature.Value), UserConfiguration.TemperatureUnits) : "unknown");
            }
        }
    }
}
