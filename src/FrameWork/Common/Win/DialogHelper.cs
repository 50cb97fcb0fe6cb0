/*
 * Wraps Windows Forms file-open dialogs and message boxes in static calls, so a caller gets a
 * chosen path, a set of paths or a shown message in one line. Each file method builds its own
 * OpenFileDialog inside a using block, sets title and filter, shows it modally and reads FileName
 * or FileNames only when the result is OK. The dialog is disposed whichever way it closes, and no
 * state is kept between calls.
 */
using System.Windows.Forms;

namespace DotNet.FrameWork.Common.Win
{
    /// <summary>
    /// 对话框帮助类
    /// </summary>
    public class DialogHelper
    {
        /// <summary>
        /// 打开选择文件对话框并返回对话框所选择的文件全路径
        /// </summary>
        /// <param name="title">对话框标题</param>
        /// <returns></returns>
        public static string GetFileNameFromDialog(string title)
        {
            // A new dialog is built per call, and the using block disposes it even when ShowDialog
            // throws.
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = title;
                // A filter string is a description and a pattern separated by '|'; this single
                // pair with *.* lists every file.
                ofd.Filter = "全部(*.*)|*.*";
                // Cancel, closing the window or any other non-OK result takes the empty-string
                // branch, so callers test for "" rather than null.
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    return ofd.FileName;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 打开选择文件对话框并返回对话框所选择的文件全路径
        /// </summary>
        /// <param name="title">对话框标题</param>
        /// <param name="filter">对话框过滤器</param>
        /// <returns></returns>
        public static string GetFileNameFromDialog(string title, string filter)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = title;
                // The caller's filter must follow the same description|pattern pairing, e.g.
                // "Text|*.txt|All|*.*" gives two entries; a string with an odd count of parts
                // makes the Filter setter throw ArgumentException before the dialog appears.
                ofd.Filter = filter;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    return ofd.FileName;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 打开选择文件对话框并返回对话框所选择的多个文件全路径
        /// </summary>
        /// <param name="title">对话框标题</param>
        /// <returns></returns>
        public static string[] GetFileNamesFromDialog(string title)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = title;
                ofd.Filter = "全部(*.*)|*.*";
                // Multiselect lets FileNames hold every selected path; without it FileNames would
                // hold at most one.
                ofd.Multiselect = true;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    return ofd.FileNames;
                }
                else
                {
                    // On cancel the result is a one-element array holding "", not an empty array,
                    // so a loop over it runs once and callers must check for that single empty
                    // entry.
                    return new string[] { "" };
                }
            }
        }

        /// <summary>
        /// 打开选择文件对话框并返回对话框所选择的多个文件全路径
        /// </summary>
        /// <param name="title">对话框标题</param>
        /// <param name="filter">对话框过滤器</param>
        /// <returns></returns>
        public static string[] GetFileNamesFromDialog(string title, string filter)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = title;
                ofd.Filter = filter;
                ofd.Multiselect = true;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    return ofd.FileNames;
                }
                else
                {

                    // This is the same one-element cancel result as the filterless overload, so
                    // both overloads can be handled alike.
                    return new string[] { "" };
                }
            }
        }

        /// <summary>
        /// 显示消息对话框(Message Box)
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="title">标题</param>
        /// <param name="button">对话框按钮</param>
        /// <param name="icon">对话框图标</param>
        public static void ShowBox(string msg, string title, MessageBoxButtons button, MessageBoxIcon icon)
        {
            // The DialogResult from Show is discarded, so the button the user chose cannot be read
            // from this call.
            MessageBox.Show(msg, title, button, icon);
        }

        /// <summary>
        /// 显示成功提示对话框
        /// </summary>
        /// <param name="msg">消息</param>
        public static void ShowOkBox(string msg)
        {
            // The caption is fixed to "OK" with the information icon; the two-argument overload
            // changes only the caption.
            MessageBox.Show(msg, "OK", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 显示成功提示对话框
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="title">标题</param>
        public static void ShowOkBox(string msg, string title)
        {
            MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 显示错误对话框
        /// </summary>
        /// <param name="msg">错误信息</param>
        public static void ShowErrorBox(string msg)
        {
            // This shows the error icon with a single OK button under a fixed caption.
            MessageBox.Show(msg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
