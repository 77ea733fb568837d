using System.Windows.Controls;

namespace DDO
{
    /// <summary>
    /// A row of the layer list that stands for a Photoshop layer or group.
    /// </summary>
    public class ReferenceItem : ListBoxItem
    {
        /// <summary>
        /// The layer's ID in Photoshop.
        /// </summary>
        public int m_ItemId;

        /// <summary>
        /// True for the row of the active layer, which a refresh keeps.
        /// </summary>
        public bool m_INeedToBe;
    }
}
