/*
 * Small context objects hold a parent tree node, a target mailbox or folder, and the loader, and
 * their methods add or expand nodes in a Windows Forms tree. Each per-item object reaches its
 * parent through a reference to a holder such as MailboxLoadState, FolderListHolder,
 * FolderParentHolder or MailboxParentHolder, so items pointing at the same holder land under the
 * same node. Folder entries add their own node and then pass it back to the loader along with the
 * same folder list. The node methods catch and drop every exception, so a failed step leaves the
 * tree and the recorded node as they were.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using vsplclsapi;
using TreeNode = System.Windows.Forms.TreeNode;

namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        private sealed partial class MailboxContext
        {
            /// <summary>
            /// Creates the mailbox root as a top-level tree node only when none is stored yet, so
            /// repeated calls reuse the existing node.
            /// </summary>
            internal void EnsureRootNode()
            {
                try
                {
                    if (Mailbox.RootMailBoxNode == null)
                    {
                        Mailbox.RootMailBoxNode = Owner.FolderTree.Nodes.Add(Mailbox.mailbox_name);
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Call after EnsureRootNode: with no root node the call throws internally and the
            /// exception is ignored, so nothing is expanded.
            /// </summary>
            internal void ExpandRootNode()
            {
                try
                {
                    Mailbox.RootMailBoxNode.Expand();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Holds the parent node that text and label entries attach to; entries referencing the
        /// same instance share one parent.
        /// </summary>
        private sealed class MailboxLoadState
        {
            public TreeNode ParentNode;
        }

        private sealed class MailboxNodeContext
        {
            public TreeNode CreatedNode;
            public string NodeText;
            public MailboxLoadState Parent;

            /// <summary>
            /// Records the added node and expands the parent so the new entry is visible; if the
            /// parent is missing, nothing is added and CreatedNode keeps its previous value.
            /// </summary>
            internal void AddTextNode()
            {
                try
                {
                    CreatedNode = Parent.ParentNode.Nodes.Add(NodeText);
                    Parent.ParentNode.Expand();
                }
                catch
                {
                }
            }
        }

        private sealed class LabelNodeAppender
        {
            public TreeNode CreatedNode;
            public string NodeText;
            public MailboxLoadState Parent;

            /// <summary>
            /// Works like AddTextNode: adds the label under the shared parent, stores the new node
            /// and expands the parent.
            /// </summary>
            internal void AddLabelNode()
            {
                try
                {
                    CreatedNode = Parent.ParentNode.Nodes.Add(NodeText);
                    Parent.ParentNode.Expand();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shared by the folder entries of one tree level: the loader, the node they attach to, and
        /// the full folder list passed on when each entry's node is added.
        /// </summary>
        private sealed class FolderListHolder
        {
            public EsedbMailboxLoader Owner;
            public TreeNode ParentNode;
            public List<MailboxFolder> Folders;
        }

        private sealed class FolderEntryContext
        {
            public MailboxFolder Folder;
            public FolderListHolder Context;

            internal void AddFolderNode()
            {
                try
                {
                    TreeNode node = null;
                    // The icon depends on the folder class and name, and the same index serves for
                    // both the selected and unselected states.
                    int imageIndex = Context.Owner.GetFolderImageIndex(Folder.folder_class, Folder.folder_name);
                    // The folder name is both key and label; TreeNodeCollection accepts duplicate
                    // keys, so same-named siblings each get their own node.
                    node = Context.ParentNode.Nodes.Add(Folder.folder_name, Folder.folder_name, imageIndex, imageIndex);
                    // The node is stored on the folder before the loader is called, so it stays
                    // set even if that later call throws.
                    Folder.folder_node = node;
                    // Hands the new node, this folder's id and the whole list back to the loader,
                    // so the work continues beneath this node.
                    Context.Owner.AddChildFolderNodes(node, Folder.folder_id, Context.Folders);
                }
                catch
                {
                }
            }
        }

        private sealed class FolderParentHolder
        {
            public EsedbMailboxLoader Owner;
            public TreeNode ParentNode;
            public List<MailboxFolder> Folders;
        }

        private sealed class FolderNodeCreator
        {
            public MailboxFolder Folder;
            public FolderParentHolder Context;

            /// <summary>
            /// Follows the same steps as FolderEntryContext.AddFolderNode, reading its parent node
            /// and list from a FolderParentHolder.
            /// </summary>
            internal void CreateFolderNode()
            {
                try
                {
                    int imageIndex = Context.Owner.GetFolderImageIndex(Folder.folder_class, Folder.folder_name);
                    TreeNode node = Context.ParentNode.Nodes.Add(Folder.folder_name, Folder.folder_name, imageIndex, imageIndex);
                    Folder.folder_node = node;
                    Context.Owner.AddChildFolderNodes(node, Folder.folder_id, Context.Folders);
                }
                catch
                {
                }
            }
        }

        private sealed class MailboxParentHolder
        {
            public TreeNode ParentNode;
        }

        private sealed class MailboxRootNodeContext
        {
            public vsplclsapi.Mailbox TargetMailbox;
            public MailboxParentHolder Context;

            /// <summary>
            /// Unlike MailboxContext.EnsureRootNode, the root is added under the holder's parent
            /// node rather than at the tree's top level; an existing root is kept.
            /// </summary>
            internal void EnsureRootNode()
            {
                try
                {
                    if (TargetMailbox.RootMailBoxNode == null)
                    {
                        TargetMailbox.RootMailBoxNode = Context.ParentNode.Nodes.Add(TargetMailbox.mailbox_name);
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// ExpandAll opens every descendant, not just the root's direct children; a missing
            /// root is silently ignored.
            /// </summary>
            internal void ExpandAllRootNode()
            {
                try
                {
                    TargetMailbox.RootMailBoxNode.ExpandAll();
                }
                catch
                {
                }
            }
        }

        private sealed class ByteRangeState
        {
            public string HexText;

            /// <summary>
            /// Reads the two hex characters at index, so for HexText "0A1F" index 2 gives 0x1F
            /// (31); unlike the node methods, non-hex characters or an index past the end throw to
            /// the caller.
            /// </summary>
            internal byte ReadHexByte(int index)
            {
                return Convert.ToByte(HexText.Substring(index, 2), 16);
            }
        }
    }
}
