/*
 * Defines an empty Calibration class whose parameterless constructor does nothing.
 */
using System.Windows.Forms;
using MicroViewer.Properties;

namespace MicroViewer
{
    class Calibration
    {
        #region コンストラクタ
        public Calibration()
        {
        }
        #endregion
    }
}
