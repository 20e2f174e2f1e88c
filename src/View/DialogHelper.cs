/*
 * Puts the application's file, folder, message and progress dialogs behind one DialogManager. The
 * file dialogs open in a folder read from the user settings for a PathType. On OK they write the
 * chosen file's folder back and save the settings, so the next dialog of that type starts there.
 * Message boxes are CustomMessageBox windows with one OK button, whose title and text are
 * translation keys unless translate is false. The progress members are instance members reached
 * through Instance. They share one tracked ProgressBarDialog, which ShowProgressBarDialog replaces
 * and which ReportProgress and CloseProgressBarDialog act on.
 */
using System;
using System.Windows;
using BusLink2.Logic;
using System.Windows.Controls;
using static BusLink2.Logic.Requests.Response;
using System.Windows.Media;
using BusLink2.Properties;

namespace BusLink2.View
{
    /// <summary>
    /// Result of the file and folder dialogs; when Ok is false the other members keep their default
    /// values.
    /// </summary>
    public class DialogInfo
    {
        public bool Ok { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// The WinForms filter index of the chosen file type, counted from 1.
        /// </summary>
        public Int32 FilterIndex { get; set; }
        /// <summary>
        /// Filled only by ShowSelectFolderDialog; the file dialogs use FileName instead.
        /// </summary>
        public string Path { get; set; }

        #region [   Constructor(s)   ]

        public DialogInfo()
        {
        }

        #endregion // Constructor(s)
    }

    // A class for handling several types of dialogs:
    // - open/save file dialog
    // - a progress bar dialog
    public class DialogManager
    {
        private static bool applicationIsActive = false;      // flag indicating that the application is fully "ready" - mainwindow was shown
        /// <summary>
        /// Both flags are only set and read through the static accessors below; nothing in this
        /// class branches on them.
        /// </summary>
        private static bool doneStartingUp = false;

        #region [   Singleton   ]

        private static DialogManager _instance = null;
        /// <summary>
        /// Created on first access; the static dialog helpers do not need it, only the progress bar
        /// members do.
        /// </summary>
        public static DialogManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DialogManager();

                return _instance;
            }
        }

        // Private c'tor for Singleton
        private DialogManager()
        {
        }

        #endregion

        public static void SetApplicationIsActive(bool value)
        {
            applicationIsActive = value;
        }

        public static bool GetApplicationIsActive()
        {
            return applicationIsActive;
        }

        public static void SetDoneStartingUp(bool value)
        {
            doneStartingUp = value;
        }

        public static bool GetDoneStartingUp()
        {
            return doneStartingUp;
        }

        // Displays a Save as dialog
        public static DialogInfo ShowSaveFileDialog(string defaultFileName, string defaultExt, string filter, PathType pathType)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // getPath expands environment variables in the stored folder and throws for an unknown
            // PathType before the dialog opens.
            saveFileDialog.InitialDirectory = getPath(pathType);
            saveFileDialog.FileName = defaultFileName;
            saveFileDialog.DefaultExt = defaultExt;
            saveFileDialog.Filter = filter;
            bool? okPressed = saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            if (okPressed == true)
            {
                // Choosing C:\Data\run1.csv stores C:\Data as the folder for this PathType, and
                // setPath saves it at once.
                setPath(pathType, System.IO.Directory.GetParent(saveFileDialog.FileName).ToString());
                return new DialogInfo() { Ok = true, FileName = saveFileDialog.FileName, FilterIndex = saveFileDialog.FilterIndex };
            }

            // Cancel or closing the dialog leaves the settings untouched.
            return new DialogInfo() { Ok = false };
        }

        // Displays an Open dialog
        public static DialogInfo ShowOpenFileDialog(string defaultExt, string filter, PathType pathType)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.InitialDirectory = getPath(pathType);
            openFileDialog.DefaultExt = defaultExt;
            openFileDialog.Filter = filter;
            bool? okPressed = openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            if (okPressed == true)
            {
                setPath(pathType, System.IO.Directory.GetParent(openFileDialog.FileName).ToString());
                return new DialogInfo() { Ok = true, FileName = openFileDialog.FileName, FilterIndex = openFileDialog.FilterIndex };
            }

            return new DialogInfo() { Ok = false };
        }

        public static DialogInfo ShowSelectFolderDialog(string defaultFolder)
        {
            // Returned unchanged when the user cancels.
            DialogInfo diaInfo = new DialogInfo() { Ok = false };
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            folderBrowserDialog.SelectedPath = defaultFolder;
            folderBrowserDialog.ShowNewFolderButton = true;

            bool done;
            // Shows the dialog again until the user picks an existing, writable folder or cancels.
            do
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.Directory.Exists(folderBrowserDialog.SelectedPath))
                    {
                        if (FileHelper.HasWriteAccess(folderBrowserDialog.SelectedPath))
                        {                            
                            diaInfo = new DialogInfo() { Ok = true, Path = folderBrowserDialog.SelectedPath };
                            // done = true ends the loop; false shows the dialog again.
                            done = true;
                        }
                        else
                        {
                            // translate is false because these messages are plain text, not
                            // translation keys.
                            ShowFailedDialog("Error", "You don't have permission to save in this location.\nContact the administrator to obtain permission.", false);
                            done = false;
                        }
                    }
                    else
                    {                        
                        ShowFailedDialog("Error", folderBrowserDialog.SelectedPath + " not found!\nIt may have been renamed", false);
                        // Moves the start folder to the parent, so C:\Data\Old becomes C:\Data and
                        // the next prompt opens beside the missing folder.
                        folderBrowserDialog.SelectedPath = folderBrowserDialog.SelectedPath.Substring(0, folderBrowserDialog.SelectedPath.LastIndexOf("\\"));
                        done = false;
                    }
                }
                else
                {
                    // Cancel ends the loop with Ok still false.
                    done = true;
                }
            }
            while (!done);

            return diaInfo;
        }

        public static void ShowRestartRequiredDialog()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            // Title and text are translation keys, looked up by showDialog.
            msgbox.showDialog("RESTART_REQUIRED_MESSAGE_BOX_TITLE", "RESTART_REQUIRED_MESSAGE_BOX_TEXT", System.Drawing.SystemIcons.Information);
        }

        // Display a register / save dialog success message box
        public static void ShowSuccessDialog()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("SUCCESS_SAVE_BOX_TITLE", "SUCCESS_SAVE_BOX_TEXT", System.Drawing.SystemIcons.Information);
        }

        // Display a connection failed message
        public static void ShowConnectionFailedDialog(ErrorCode errorCode)
        {
            string msg = "";
            // Each listed error code maps to its own message key; any other code shows
            // MSG_UNKNOWN_ERROR.
            switch (errorCode)
            {
                case ErrorCode.CONFIG_READ_TIMEOUT:
                    msg = "MSG_CONNECT_FAIL";
                    break;
                case ErrorCode.INI_FILE_MISSING:
                    msg = "MSG_CONNECT_FAIL_UPDATE";
                    break;

                case ErrorCode.BASIC_INI_FILE_MISSING:
                    msg = "MSG_CONNECT_FAIL_BASIC";
                    break;

                case ErrorCode.U2L_OPEN_DEVICE_ERROR:
                    msg = "MSG_U2L_OPEN_DEVICE_ERROR";
                    break;
                case ErrorCode.UNKNOWN_DEVICE:
                    msg = "MSG_UNKNOWN_DEVICE";
                    break;
                default:
                    msg = "MSG_UNKNOWN_ERROR";
                    break;
            }

            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("CONNECTION_FAILED_MESSAGEBOX_TITLE", msg, System.Drawing.SystemIcons.Error);
        }

        public static void ShowExpertActivationOk(int logins)
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            // Translated here because the message is formatted with logins first, e.g. {0} becomes
            // 5; translate false stops showDialog from looking up the finished text again.
            msgbox.showDialog(UILanguage.getTranslation("VALID_KEY_TITLE"),
                               String.Format(UILanguage.getTranslation("VALID_KEY_MESSAGE"), logins),
                               System.Drawing.SystemIcons.Information,
                              false);
        }

        public static void ShowExpertActivationError()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("INVALID_KEY_TITLE", "INVALID_KEY_MESSAGE", System.Drawing.SystemIcons.Error);
        }

        public static void ShowExportFailedDialog()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("EXPORT_FAILED_MESSAGEBOX_TITLE", "EXPORT_FAILED_MESSAGEBOX_TEXT", System.Drawing.SystemIcons.Warning);
        }

        public static void ShowRunFailedDialog()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("RUN_FAILED_MESSAGEBOX_TITLE", "RUN_FAILED_MESSAGEBOX_TEXT", System.Drawing.SystemIcons.Warning);
        }

        public static void ShowActivateCfgFailedDialog()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("ACTIVATE_CFG_FAILED_MESSAGEBOX_TITLE", "MESSAGE_BOX_TEXT_ACTIVATE_CFG_FAILED", System.Drawing.SystemIcons.Warning);
        }

        public static void ShowFirmwareFailedDialog(string errorMsg)
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            // errorMsg is passed through translation like the title, so it is expected to be a
            // key.
            msgbox.showDialog("FIRMWARE_UPGRADE_TITLE", errorMsg, System.Drawing.SystemIcons.Warning);
        }

        public static void ShowFirmwareOkDialog(string msg)
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("FIRMWARE_UPGRADE_TITLE", msg, System.Drawing.SystemIcons.Information);
        }

        // Display a "Set Value failed" message
        public static void ShowSetValueFailedDialog()
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog("MESSAGE_BOX_TITLE_SET_VALUE_FAILED", "MESSAGE_BOX_TEXT_SET_VALUE_FAILED", System.Drawing.SystemIcons.Warning);
        }

        /// <summary>
        /// Callers pass translate false for text that is already readable, as the folder dialog
        /// errors do.
        /// </summary>
        public static void ShowFailedDialog(string title, string msg, bool translate = true)
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showDialog(title, msg, System.Drawing.SystemIcons.Error, translate);
        }

        
        /// <summary>
        /// Only the most recently shown progress dialog is tracked; an earlier one is no longer
        /// reached by ReportProgress or CloseProgressBarDialog.
        /// </summary>
        ProgressBarDialog _progressBarDialog = null;
        // Display a progress bar dialog
        public ProgressBarDialog ShowProgressBarDialog(System.Action<bool?> callback, string title, string initialText, string prefix, int max)
        {
            _progressBarDialog = new ProgressBarDialog(title, initialText, prefix, max);
            // Owned by the main window and centered on it, with a 2-pixel border on the sides and
            // bottom and none on top.
            _progressBarDialog.Owner = Application.Current.MainWindow;
            _progressBarDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _progressBarDialog.BorderBrush = System.Windows.Media.Brushes.Black;
            _progressBarDialog.BorderThickness = new Thickness(2.0, 0.0, 2.0, 2.0);
            // Non-blocking, so the caller keeps running and can report progress while the dialog
            // is open.
            _progressBarDialog.ShowNonBlockingDialog(callback);
            return _progressBarDialog;
        }

        // Display a progress bar dialog for applying changes
        public ProgressBarDialog ShowApplyChangesProgressDialog(int count)
        {
            // With zero changes no dialog is shown and callers get null.
            if (count == 0)
                return null;

            // Empty callback because nothing follows the dialog; max is count, so each successful
            // parameter advances the bar by one.
            _progressBarDialog = ShowProgressBarDialog((bool? b) => { }, "PROGRESS_TITLE_APPLYING_CHANGES", "Applying Changes...", "Parameter:", count);

            return _progressBarDialog;
        }

        // Report progress on the bar
        public void ReportProgress(string text, bool success)
        {
            // Ignored until a progress dialog has been shown.
            if (_progressBarDialog == null)
                return;

            // Success advances the bar by 1; failure passes the text with a null step instead.
            if (success)
                // Report progress by 1
                _progressBarDialog.AddProgress(text, 1);
            else if (_progressBarDialog.DialogResult != false)      // Report progress, but not successful          - but only if the user didn't cancel the proccess (that's why the check for != false is done)
                _progressBarDialog.AddProgress(text, null);
        }

        // Close the progress bar
        public void CloseProgressBarDialog()
        {
            // The field keeps the closed dialog until the next ShowProgressBarDialog replaces it.
            if (_progressBarDialog != null)
                _progressBarDialog.Close();
        }

        internal static void ShowErrorDialog(string error)
        {        
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            // Non-blocking so the calling code is not held up; the title reuses the
            // set-value-failed key, and the error text goes through translation.
            msgbox.showNonBlockingDialog("MESSAGE_BOX_TITLE_SET_VALUE_FAILED", error, System.Drawing.SystemIcons.Warning);
        }
        internal static void ShowAnyErrorDialog(string error)
        {
            CustomMessageBox msgbox = new CustomMessageBox("OK_BUTTON");
            msgbox.showNonBlockingDialog("ERROR", error, System.Drawing.SystemIcons.Warning);
        }

        private static string getPath(PathType pathType)
        {
            // Each known PathType reads its own setting and expands environment variables such as
            // %USERPROFILE%; any other value throws.
            switch (pathType)
            {
                case PathType.SEQUENCE_STEPS:
                    return Environment.ExpandEnvironmentVariables(Settings.Default.SequenceStepsPath);
                case PathType.SNAPSHOT:
                    return Environment.ExpandEnvironmentVariables(Environment.ExpandEnvironmentVariables(Settings.Default.SnapshotPath));
                case PathType.PDF:
                    return Environment.ExpandEnvironmentVariables(Settings.Default.PdfPath);
                case PathType.CONFIGURATION:
                    return Environment.ExpandEnvironmentVariables(Settings.Default.ConfigurationPath);
                default:
                    throw new Exception("Unknown path");
            }
        }

        private static void setPath(PathType pathType, string path)
        {
            switch (pathType)
            {
                case PathType.SEQUENCE_STEPS:
                    Settings.Default.SequenceStepsPath = path;
                    break;
                case PathType.SNAPSHOT:
                    Settings.Default.SnapshotPath = path;
                    break;
                case PathType.PDF:
                    Settings.Default.PdfPath = path;
                    break;
                case PathType.CONFIGURATION:
                    Settings.Default.ConfigurationPath = path;
                    break;
                default:
                    throw new Exception("Unknown path");
            }

            // Saved immediately, so the remembered folder survives a restart.
            Settings.Default.Save();
        }
    }
}
