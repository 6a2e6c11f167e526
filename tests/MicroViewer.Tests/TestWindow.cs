using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MicroViewer.Tests
{
    /// <summary>
    /// The main window as the program opens it, shown, with its project folder and calibration
    /// file in a folder of its own.
    /// </summary>
    sealed class TestWindow : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "microviewer-" + Guid.NewGuid().ToString("N"));
        public readonly Form1 Form;

        public TestWindow(string calibrationFile = null)
        {
            Directory.CreateDirectory(Folder);
            Form = new Form1();
            Form.projectPath = Path.Combine(Folder, "project");
            Form.configSystem.CalibrationPath = calibrationFile ?? Path.Combine(Folder, "Calibration.ini");
            Form.LoadCalibrations();
            Form.Show();
        }

        public string Project(string name)
        {
            return Path.Combine(Form.projectPath, name);
        }

        public string[] History
        {
            get { return Form.listBoxHistory.Items.Cast<string>().ToArray(); }
        }

        /// <summary>
        /// Runs the window's messages until the condition holds; false after the time is up.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public void Wait(int milliseconds)
        {
            WaitFor(() => false, milliseconds);
        }

        public void ConnectNikon()
        {
            WaitFor(() => Form.nikonDevice != null);
            Form.connectNikonToolStripMenuItem.PerformClick();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
