using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace Peltano.Cloud.Outlook.AddIn.Utility
{
    /// <summary>
    /// Helper class to show dialog boxes. This class addresses the issue where Outlook does not give modality to the
    /// WPF dialog and it pops up behind Outlook window if showfialog is used to invoke from with in the outlook.
    /// </summary>
    public static class WindowHelper
    {
        #region window excess
        /// <summary>
        /// This index tells GetWindowLong and SetWindowLong to read or write the window style.
        /// </summary>
        private const int GWL_STYLE = -16; //hex constant for style changing
        private const uint WS_SYSMENU = 0x00080000; //distinguishes the existance of the close button

        /// <summary>
        /// Use this to keep the window from showing a system menu
        /// </summary>
        /// <param name="hWnd">Handle to the window whose title we are changing</param>
        /// <param name="nIndex">Specifies the zero-based offset to the value to be retrieved. 
        /// Valid values are in the range zero through the number of bytes of extra window memory, 
        /// minus the size of an integer. To retrieve any other value, specify one of the following values: GWL_EXSTYLE, GWL_HINSTANCE, GWL_HWNDPARENT, GWL_ID, GWL_STYLE, GWL_USERDATA, GWL_WNDPROC</param>
        /// <returns>If the function succeeds, the return value is the requested 32-bit value. If the function fails, the return value is zero. To get extended error information, call GetLastError.</returns>
        [DllImport("user32.dll", SetLastError = false)]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Change one of the properties of the passed in window
        /// </summary>
        /// <param name="hWnd">Handle to the window whose title we are changing</param>
        /// <param name="nIndex">Specifies the zero-based offset to the value to be retrieved. 
        /// Valid values are in the range zero through the number of bytes of extra window memory, 
        /// minus the size of an integer. To retrieve any other value, specify one of the following values: GWL_EXSTYLE, GWL_HINSTANCE, GWL_HWNDPARENT, GWL_ID, GWL_STYLE, GWL_USERDATA, GWL_WNDPROC</param>
        /// <param name="dwNewLong">New value to replace the current value.</param>
        /// <returns>If the function succeeds, the return value is the previous value of the specified offset. 
        /// If the function fails, the return value is zero. 
        /// To get extended error information, call GetLastError.</returns>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        /// <summary>
        /// Removing WS_SYSMENU hides the title-bar icon and the close button. The handle is zero
        /// until the window has been created, so call this after that point.
        /// </summary>
        public static void HideWindowIcon(Window window)
        {
            //get our current handle
            var windowHandle = new WindowInteropHelper(window).Handle;

            //update the window's current style to remove the system menu
            SetWindowLong(windowHandle, GWL_STYLE, GetWindowLong(windowHandle, GWL_STYLE) & ~WS_SYSMENU);
        }
        #endregion
        /// <summary>
        /// Create this on a thread which is not outlook primary thread. The new thread is created as STA so that we get a valid window 
        /// as STA and also it is ideal for ui applications.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool? WpfShowDialog<T>() where T : Window
        {
            // This blocks the calling thread until the dialog closes. The dialog thread writes
            // result, and it is returned only after Join, so the caller gets the value ShowDialog
            // returned.
            bool? result = false;

            //Create a new Thread in which to run the dialog
            Thread thread = new Thread(
              () =>
              {
                  //instantiate the T window type
                  CurrentDialog = Activator.CreateInstance<T>();
                  if (CurrentDialog != null)
                  {
                      // ShowDialog runs its own message loop on this thread, which is why the
                      // dialog gets its own thread.
                      result = CurrentDialog.ShowDialog();
                  }
              });
            // WPF windows must be created on an STA thread; creating one on an MTA thread throws.
            thread.SetApartmentState(ApartmentState.STA);
            // The caller's UI culture is copied so the dialog's localized resources match the
            // add-in's language.
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            //run the thread 
            thread.Start();

            //Wait for the thread to exit
            thread.Join();

            return result;
        }
        /// <summary>
        /// Set on the dialog thread and never cleared, so it still refers to the last dialog after
        /// that dialog closes. Other threads must go through its Dispatcher to touch it.
        /// </summary>
        public static Window CurrentDialog
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs the action on the add-in's UI thread, which a caller may have left after an await.
        /// </summary>
        public static void ExecuteOnUiThread(Action action)
        {
            ThisAddIn.Instance.Dispatcher.Invoke(action);
        }
    }
}
