/*
 * Runs a small Windows Forms viewer over one mailbox database. Main lays out a folder tree, a
 * From/Subject/Date list and a status strip, and gives the tree and the status label to an
 * EsedbMailboxLoader. Once the window is shown, Open reads the three arguments, opens the database
 * with the key and fills the tree. Selecting a node lists the headers of the folder that owns that
 * node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using a;

namespace Esedb.Mailbox.Example
{
    /// <summary>
    /// The shortest caller of the library: Example.exe DATABASE PAGESIZE KEY. It opens the
    /// database with the caller's key, shows its mailboxes and folders, and lists a folder's
    /// messages when the folder is selected.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Form form = new Form { Text = "Esedb.Mailbox example", Width = 900, Height = 600 };
            TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 300 };
            ListView messages = new ListView { Dock = DockStyle.Fill, View = View.Details };
            messages.Columns.Add("From", 200);
            messages.Columns.Add("Subject", 300);
            messages.Columns.Add("Date", 150);
            StatusStrip strip = new StatusStrip();
            ToolStripStatusLabel status = new ToolStripStatusLabel();
            strip.Items.Add(status);
            // Docking is laid out from the last added control back to the first. Adding the Fill
            // list first lets the tree and the strip claim their edges before the list takes the
            // space that remains.
            form.Controls.Add(messages);
            form.Controls.Add(tree);
            form.Controls.Add(strip);

            EsedbMailboxLoader loader = new EsedbMailboxLoader();
            loader.FolderTree = tree;
            loader.StatusStripLabel = status;
            loader.TempDirectory = Path.Combine(Path.GetTempPath(), "Esedb.Mailbox", "temp");
            loader.OutputDirectory = Path.Combine(Path.GetTempPath(), "Esedb.Mailbox", "output");
            // Open waits for Shown so the window is already on screen when the label reports a
            // usage or key error.
            form.Shown += delegate { Open(loader, args, tree, status); };
            tree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { ListMessages(loader, e.Node, messages); };
            Application.Run(form);
            // Application.Run returns only after the form closes, so the database stays open for
            // every selection made in the window.
            loader.CloseDatabase();
        }

        private static void Open(EsedbMailboxLoader loader, string[] args, TreeView tree, ToolStripStatusLabel status)
        {
            int pageSize;
            // Fewer than three arguments, or a size that int.TryParse rejects such as "8k", shows
            // the usage text. "8192" becomes 8192, and any arguments after the third are ignored.
            if (args.Length < 3 || !int.TryParse(args[1], out pageSize))
            {
                status.Text = "Usage: Esedb.Mailbox.Example.exe DATABASE PAGESIZE KEY";
                return;
            }
            loader.DatabasePath = args[0];
            loader.PageSize = pageSize;
            if (!loader.TryOpen(args[2]))
            {
                status.Text = string.IsNullOrEmpty(loader.LastError) ? "The key was refused; the database is not opened." : loader.LastError;
                return;
            }
            TreeNode root = tree.Nodes.Add(Path.GetFileName(args[0]));
            loader.LoadMailboxes(root);
            string layout = loader.SystemPath;
            // A SystemPath equal to fq() or fr() builds the tree, and one equal to fs() loads
            // legacy folders. Any other value, null included, falls through to the modern loader.
            if (layout == ConversionHelpers.fq() || layout == ConversionHelpers.fr())
            {
                loader.BuildMailboxTree();
            }
            else if (layout == ConversionHelpers.fs())
            {
                loader.LoadLegacyFolders();
            }
            else
            {
                loader.LoadModernFolders();
            }
        }

        private static void ListMessages(EsedbMailboxLoader loader, TreeNode node, ListView messages)
        {
            if (loader.Mailboxes == null)
            {
                return;
            }
            foreach (vsplclsapi.Mailbox mailbox in loader.Mailboxes)
            {
                // The mailbox's own FolderList comes first, and the loader-wide list is searched
                // only when it is null.
                List<vsplclsapi.MailboxFolder> folders = mailbox.FolderList ?? loader.MailboxFolders;
                if (folders == null)
                {
                    continue;
                }
                foreach (vsplclsapi.MailboxFolder folder in folders)
                {
                    // Nodes match by reference and the first folder found wins. If no folder owns
                    // the node, as for the root, the list keeps its previous items.
                    if (folder.folder_node == node)
                    {
                        messages.Items.Clear();
                        foreach (vsplclsapi.MailBoxMessageHeader header in loader.GetMessageHeaders(folder, mailbox))
                        {
                            messages.Items.Add(new ListViewItem(new string[] { header.message_from, header.message_subject, header.message_date }));
                        }
                        return;
                    }
                }
            }
        }
    }
}
