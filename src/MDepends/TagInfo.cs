/*
 * Pairs a Windows Forms tree node with the FileInfo it stands for; both can be set again after
 * construction.
 */
#region

using System.IO;
using System.Windows.Forms;

#endregion

namespace MDepends
{
    public class TagInfo
    {
        public TagInfo(TreeNode treeNode, FileInfo fileInfo)
        {
            TreeNode      = treeNode;
            this.FileInfo = fileInfo;
        }

        public TreeNode TreeNode { get; set; }

        public FileInfo FileInfo { get; set; }
    }
}
