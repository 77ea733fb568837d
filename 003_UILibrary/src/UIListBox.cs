using System.Windows.Controls;

namespace UILibrary
{
    /// <summary>
    /// The list box that the tools' views place for their layer and option lists.
    /// </summary>
    public class UIListBox : ListBox
    {
    }
}
