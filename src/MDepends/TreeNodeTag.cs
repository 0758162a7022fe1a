#region

using System.Windows.Forms;

#endregion

namespace MDepends
{
    /// <summary>
    ///     This class represents the TreeNode.Tag property.  I use it to get the module's name in the tree nodes.
    /// </summary>
    public class TreeNodeTag
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="name">the name of the module displayed in the treenode.</param>
        public TreeNodeTag(string name, TreeNode treenode)
        {
            this.Name     = name;
            this.TreeNode = treenode;
            // Defaults to empty, not null; the other constructor stores tipText unchecked, so
            // TipText can still be null.
            this.TipText  = "";
        }

        public TreeNodeTag(string name, TreeNode treenode, string tipText)
        {
            this.Name     = name;
            this.TreeNode = treenode;
            this.TipText  = tipText;
        }

        /// <summary>
        ///     Overrides the ToString method to return a better diagnostic string.
        /// </summary>
        /// <returns>
        ///     A string returned from this method that helps to view this object in a Console.WriteLine call or the debugger.
        /// </returns>
        public override string ToString()
        {
            // Returns Name unchanged, so a tag built with a null name returns null.
            return (this.Name);
        }

        /// <summary>
        ///     The name of the module.
        /// </summary>
        public string Name;

        /// <summary>
        ///     The treenode that this tag belongs to.
        /// </summary>
        public TreeNode TreeNode;

        /// <summary>
        /// These are public fields, so any holder of the tag can change them after construction.
        /// </summary>
        public string TipText;
    } // TreeNodeTag
}
