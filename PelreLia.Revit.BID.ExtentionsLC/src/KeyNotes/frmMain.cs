/*
 * Loads a tab-separated keynote table into a tree and lets the user pick one entry. On load the
 * file is read into KeyNote objects, parents are linked in a second pass, the tree is built, and
 * the first match for the search text and the extra keys is selected. The AfterSelect handler
 * copies the picked node into _selectedKeyNote. OK closes the dialog only when a keynote is
 * selected, and the caller then reads it through GetSelectedKeyNote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    /// <summary>
    /// Keynote picker: the keynote table of the library folder (tab separated: key, note, parent
    /// key) as a tree. The texts given in (';'-separated) fill the search box; the first keynote
    /// whose key or note contains one of them is selected.
    /// </summary>
    public partial class frmMain : Form
    {
        private readonly string _path;
        /// <summary>
        /// Extra search terms, separated by ';', that are used only for the selection made on load
        /// and are never shown in the search box.
        /// </summary>
        private readonly string _keys;
        private readonly List<KeyNote> _keyNotes = new List<KeyNote>();

        /// <summary>
        /// Kept apart from the tree, which may forget its selection once the dialog is closed.
        /// </summary>
        private KeyNote _selectedKeyNote;

        public frmMain(string searchString, string keyString, string path)
        {
            InitializeComponent();
            _path = path;
            _keys = keyString ?? "";
            textBoxSearch.Text = searchString ?? "";
        }

        public KeyNote GetSelectedKeyNote()
        {
            return _selectedKeyNote;
        }

        private void treeViewKeyNotes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _selectedKeyNote = e.Node != null ? e.Node.Tag as KeyNote : null;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            ReadKeyNotes();
            FillTree();
            // Either part may be empty, since SelectMatch drops empty terms; for example "A1" with
            // keys "B;C" gives the terms A1, B and C.
            SelectMatch(textBoxSearch.Text + ";" + _keys);
        }

        private void ReadKeyNotes()
        {
            string file = KeyNoteMain.GetKeyNotesPath(_path);
            if (!File.Exists(file))
            {
                MessageBox.Show("Keynote file '" + file + "' was not found.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // With a repeated key the last line wins here, but every line still becomes its own
            // entry in _keyNotes and its own tree node.
            var byKey = new Dictionary<string, KeyNote>();
            var parents = new List<KeyValuePair<KeyNote, string>>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                // Lines with fewer than two columns or an empty key are skipped, so blank and
                // short lines are allowed.
                if (parts.Length < 2 || string.IsNullOrEmpty(parts[0]))
                    continue;
                var keyNote = new KeyNote(parts[0].Trim(), parts[1].Trim(), null);
                _keyNotes.Add(keyNote);
                byKey[keyNote.Key] = keyNote;
                if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2].Trim()))
                    parents.Add(new KeyValuePair<KeyNote, string>(keyNote, parts[2].Trim()));
            }
            // Parents are linked only after every line is read, so a parent may come after its
            // children in the file. A parent key that matches no entry leaves the keynote at the
            // root.
            foreach (var pair in parents)
            {
                KeyNote parent;
                if (byKey.TryGetValue(pair.Value, out parent))
                    pair.Key.Parent = parent;
            }
        }

        private void FillTree()
        {
            treeViewKeyNotes.BeginUpdate();
            treeViewKeyNotes.Nodes.Clear();
            var nodes = new Dictionary<KeyNote, TreeNode>();
            foreach (KeyNote keyNote in _keyNotes)
                nodes[keyNote] = new TreeNode(keyNote.Key + " - " + keyNote.Note) { Tag = keyNote };
            // Nodes are attached in file order, so siblings keep the order of their lines.
            foreach (KeyNote keyNote in _keyNotes)
            {
                if (keyNote.Parent != null && nodes.ContainsKey(keyNote.Parent))
                    nodes[keyNote.Parent].Nodes.Add(nodes[keyNote]);
                else
                    treeViewKeyNotes.Nodes.Add(nodes[keyNote]);
            }
            treeViewKeyNotes.EndUpdate();
        }

        private void SelectMatch(string searchText)
        {
            var terms = searchText.Split(';').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            if (terms.Count == 0)
                return;
            TreeNode found = Find(treeViewKeyNotes.Nodes, terms);
            if (found != null)
            {
                treeViewKeyNotes.SelectedNode = found;
                found.EnsureVisible();
            }
        }

        /// <summary>
        /// Searches depth first, checking a node before its children and a node's whole subtree
        /// before the next sibling. Each term is matched as a case-insensitive substring in the
        /// current culture.
        /// </summary>
        private static TreeNode Find(TreeNodeCollection nodes, List<string> terms)
        {
            foreach (TreeNode node in nodes)
            {
                var keyNote = (KeyNote)node.Tag;
                if (terms.Any(t => keyNote.Key.IndexOf(t, StringComparison.CurrentCultureIgnoreCase) >= 0
                                   || keyNote.Note.IndexOf(t, StringComparison.CurrentCultureIgnoreCase) >= 0))
                    return node;
                TreeNode found = Find(node.Nodes, terms);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            // Uses only the box text, so the keys passed to the constructor no longer count.
            SelectMatch(textBoxSearch.Text);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Without a selection OK does nothing and the dialog stays open.
            if (GetSelectedKeyNote() == null)
                return;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
