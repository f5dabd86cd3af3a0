// 代替品: Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Windows 専用のため)。
// フォルダ選択は WinForms の FolderBrowserDialog で行います。プラグインが呼ぶメンバーだけを持ちます。
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public CommonOpenFileDialog(string title)
        {
            dialog.Description = title;
        }

        /// <summary>
        /// These flags are only stored, so this stub always picks a folder, even when
        /// IsFolderPicker is false, unlike the real class.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        public bool AllowNonFileSystemItems { get; set; }

        public bool AddToMostRecentlyUsedList { get; set; }

        public bool ShowPlacesList { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName
        {
            get { return dialog.SelectedPath; }
        }

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            dialog.SelectedPath = InitialDirectory ?? "";
            IWin32Window owner = ownerWindowHandle == IntPtr.Zero ? null : Control.FromHandle(ownerWindowHandle);
            return dialog.ShowDialog(owner) == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
