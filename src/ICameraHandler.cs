/*
 * Defines the camera operations the form calls without knowing the maker; the Canon and Nikon
 * handlers both implement it. For both makers, property IDs are EDSDK IDs and white balance is a
 * Canon EDSDK constant. Other settings travel as display strings, and only SetUnsigned takes a
 * Nikon capability.
 */
using System;
using System.Windows.Forms;

namespace MicroViewer
{
    //Interface to manage Nikon and Canon camera
    public interface ICameraHandler
    {
        bool IsFilming { get; }
        bool IsLiveViewOn { get; }
        bool IsNikon { get; }

        /// <summary>
        /// Returns a camera description, or null when no camera is available.
        /// </summary>
        string OpenSession();
        void CloseSession();
        void SetShutterSpeed(string arg);
        void SetISO(string arg);
        void SetWB(uint canonWb);
        int GetWBIndex();
        void PropertyChanged(uint inPropertyID, uint inParameter, IntPtr inContext);
        void PropertyValueChanged(uint inPropertyID, uint inParameter, IntPtr inContext);
        string GetExposureCompensation();
        void SetExposureCompensation(double fEv);
        bool IsPMode();
        bool IsMMode();
        void SetComboBox(uint propId, ComboBox comboBox);
        /// <summary>
        /// Turns a decimal EV into the text form that the exposure-compensation setters accept.
        /// </summary>
        string ExposureCompensationToString(double fEv);
        void DisplayISO(ComboBox comboBox);
        void DisplayExposureCompensation(ComboBox comboBox);
        void DisplayShutterSpeed(ComboBox comboBox);
        void DisplayWhiteBalance(ComboBox comboBox);
        void StartVideoRecording();
        void StopVideoRecording();
        void SetFocus(uint driveLensDir);
        void StartLiveView();
        void StopLiveView();
        void TakePhoto(uint mSec);
        void TakePhoto();
        void StartFilming(string path);
        void SetUnsigned(Nikon.eNkMAIDCapability capability, uint value);
    }
}
