/*
 * Drives the main form's dialogs from test messages, without a user. HandleTestMessage reads the
 * command from wParam and the sub-command from lParam, and only the MainForm command has any
 * effect. For file operations, the paths come from the clipboard as one string split on ';'. Each
 * dialog is shown, filled in, confirmed by clicking its OK button and closed within the same call.
 * The options sub-command only clicks the main form's configuration button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ixtezo.Components.SycleLib;

namespace Ixtezo.Sycle
{
	/// <summary>
	/// The Sycle interface used in automatic tests.
	/// </summary>
	public class SycleTestInterface
	{
		// Messages to the Sycle application
		public enum AutomationCommand
		{
			MainForm,
			OptionsDialog
		};
		public enum AutomationSubCommand
		{
			ShowOptionsDialog,
			CombineFitFiles,
			ConvertFitToGpx,
			ConvertGpxToFit,
			ConvertFitToKml,
			ConvertKmlToFit,
			ReverseRoute,
			GetOptions,
			CloseOptions
		};

		List<TreeNode> mObjects = new List<TreeNode>();
		private Form1 mSycleForm;

		internal SycleTestInterface(Form1 sycle)
		{
			mSycleForm = sycle;
		}

		/// <summary>
		/// Executes a command for Sycle
		/// </summary>
		/// <param name="wParam">The message to execute.</param>
		/// <param name="lParam">A parameter.</param>
		internal void HandleTestMessage(int wParam, int lParam)
		{
			// Both ints are cast without checks. An unknown value, OptionsDialog, GetOptions or
			// CloseOptions matches no case, so the call returns without effect.
			AutomationCommand msg = (AutomationCommand)wParam;
			AutomationSubCommand param = (AutomationSubCommand)lParam;

			switch (msg)
			{
			case AutomationCommand.MainForm:
				switch (param)
				{
				case AutomationSubCommand.CombineFitFiles:
					{
						// Expects three paths; for example, "a.fit;b.fit;out.fit" fills the first,
						// second and output fields. Fewer parts throw IndexOutOfRangeException.
						// The error-message flag is cleared after Show and before OK is clicked,
						// so it applies to that click.
						string [] paths = Clipboard.GetText().Split(';');
						CombineFitFiles combineFitFiles = new CombineFitFiles();
						combineFitFiles.Show();
						combineFitFiles.mShowMessageOnError = false;
						combineFitFiles.mFirstFile.Text = paths[0];
						combineFitFiles.mSecondFile.Text = paths[1];
						combineFitFiles.mOutputFile.Text = paths[2];
						combineFitFiles.mOK.PerformClick();
						combineFitFiles.Close();
					}
					return;

				case AutomationSubCommand.ConvertFitToGpx:
				case AutomationSubCommand.ConvertFitToKml:
					{
						string [] paths = Clipboard.GetText().Split(';');
						// The flag is true only for ConvertFitToGpx, so the KML case uses the same
						// dialog with false. The clipboard must hold an input path and an output
						// path.
						ConvertFitToGpx convertFitToGpx = new ConvertFitToGpx(param == AutomationSubCommand.ConvertFitToGpx);
						convertFitToGpx.Show();
						convertFitToGpx.mFirstFile.Text = paths[0];
						convertFitToGpx.mOutputFile.Text = paths[1];
						convertFitToGpx.mOK.PerformClick();
						convertFitToGpx.Close();
					}
					return;
				case AutomationSubCommand.ConvertGpxToFit:
				case AutomationSubCommand.ConvertKmlToFit:
					{
						string [] paths = Clipboard.GetText().Split(';');
						// As above, true selects GPX and false selects KML, with input and output
						// paths taken from the clipboard.
						ConvertGpxToFit convertGpxToFit = new ConvertGpxToFit(param == AutomationSubCommand.ConvertGpxToFit);
						convertGpxToFit.Show();
						convertGpxToFit.mFirstFile.Text = paths[0];
						convertGpxToFit.mOutputFile.Text = paths[1];
						convertGpxToFit.mOK.PerformClick();
						convertGpxToFit.Close();
					}
					return;
				case AutomationSubCommand.ReverseRoute:
					{
						// Takes two clipboard paths, the input route and the output file.
						string [] paths = Clipboard.GetText().Split(';');
						ReverseRoute reverseRoute = new ReverseRoute();
						reverseRoute.Show();
						reverseRoute.mFirstFile.Text = paths[0];
						reverseRoute.mOutputFile.Text = paths[1];
						reverseRoute.mOK.PerformClick();
						reverseRoute.Close();
					}
					return;
				case AutomationSubCommand.ShowOptionsDialog:
					{
						mSycleForm.mConfigurationBtn.PerformClick();
					}
					return;
				}
				break;
			}
		}
	}
}
