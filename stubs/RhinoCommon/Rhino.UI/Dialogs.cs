// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.UI.Dialogs and the
// ShowMessage enums.
using System.Windows.Forms;

namespace Rhino.UI
{
    public static class Dialogs
    {
        /// <summary>
        /// Asks the user with a Windows Forms message box; the answer is Yes only when the user
        /// answers Yes.
        /// </summary>
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            var answer = MessageBox.Show(message, title, (MessageBoxButtons)buttons, (MessageBoxIcon)icon);
            return answer == DialogResult.Yes ? ShowMessageResult.Yes : ShowMessageResult.No;
        }
    }

    public enum ShowMessageButton
    {
        YesNo = 4,
    }

    public enum ShowMessageIcon
    {
        Question = 0x20,
    }

    public enum ShowMessageResult
    {
        Yes = 6,
        No = 7,
    }
}
