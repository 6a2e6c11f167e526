using System;
using System.Windows.Forms;
using EDSDKLib;
using Nikon;

namespace MicroViewer
{
	/// <summary>
	/// Common camera surface so callers drive either camera SDK through one interface.
	/// </summary>
	public interface ICameraHandler
	{
		// Properties
		bool IsFilming { get; }
		bool IsLiveViewOn { get; }
		bool IsNikon { get; }

		// Video
		void StartVideoRecording();
		void StopVideoRecording();

		// Liveview
		void SetFocus(uint driveLensDir);
		void StartLiveView();
		void StopLiveView();

		// Photoshot
		void TakePhoto(uint u);
		void TakePhoto();

		// Session
		void CloseSession();
		string OpenSession();
		void SetShutterSpeed(string arg);
		void SetISO(string arg);
		void SetWB(uint canonWb);
		// For Canon
		int GetWBIndex();
		/// <summary>
		/// Called from camera property events; the arguments pass through as the SDK delivers them.
		/// </summary>
		void PropertyChanged(uint inPropertyID, uint inParameter, System.IntPtr inContext);
		void PropertyValueChanged(uint inPropertyID, uint inParameter, System.IntPtr inContext);
		string GetExposureCompensation();
		void SetExposureCompensation(double fEv);
		bool IsPMode();
		bool IsMMode();
		void SetComboBox(uint propId, ComboBox comboBox);
		string ExposureCompensationToString(double fEv);
		void DisplayISO(ComboBox comboBox);
		void DisplayExposureCompensation(ComboBox comboBox);
		void DisplayShutterSpeed(ComboBox comboBox);
		void DisplayWhiteBalance(ComboBox comboBox);
		/// <summary>
		/// Takes a Nikon capability, so it applies only when IsNikon is true.
		/// </summary>
		void SetUnsigned(eNkMAIDCapability capability, uint value);
	}
}
