// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.UI.Dialogs and the
// ShowMessage enums.
namespace Rhino.UI
{
    public static class Dialogs
    {
        /// <summary>
        /// There is no user here to answer a message box: the message goes to the command line and
        /// the answer is No.
        /// </summary>
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            RhinoApp.WriteLine($"{title}: {message}");
            return ShowMessageResult.No;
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
