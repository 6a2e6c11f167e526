using System.Windows.Forms;
using Nikon;

namespace MicroViewer
{
    static class ComboBoxExtensions
    {
        /// <summary>
        /// Adds the text of each of the enum's entries, in the enum's order, so an item's index is
        /// the entry's index.
        /// </summary>
        public static void AddNikonEnum(this ComboBox comboBox, NikonEnum nikonEnum)
        {
            for (int i = 0; i < nikonEnum.Length; i++)
            {
                comboBox.Items.Add(nikonEnum[i]);
            }
        }
    }
}
