/*
 * Picker for a family's type names. Four arrow buttons move entries between an available list and
 * a to-load list, and a third list only displays types already loaded. OK copies the to-load
 * entries into elementTypeToImport and sets importedElements; Cancel leaves both at their initial
 * values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GalreRo.Windows_Forms
{
    /// <summary>
    /// Lets the user choose which family types are loaded.
    /// </summary>
    public class SelectType : Form
    {
        /// <summary>
        /// True when the user confirmed with OK and at least one type is chosen.
        /// </summary>
        public bool importedElements;

        /// <summary>
        /// Names of the types the user chose to load.
        /// </summary>
        public List<string> elementTypeToImport = new List<string>();

        private readonly Autodesk.Revit.DB.Document familyDoc;
        private ListBox availableList;
        private ListBox toLoadList;
        private ListBox importedList;

        /// <summary>
        /// Creates the dialog for the types of a family.
        /// </summary>
        public SelectType(List<string> types, Autodesk.Revit.DB.Document familyDoc, string familyName, bool disableMoveButtons, List<string> importedTypes)
        {
            this.familyDoc = familyDoc;
            // With disableMoveButtons set, every type starts in the to-load list and the arrows
            // are disabled, so OK loads all given types.
            InitializeComponent(familyName, !disableMoveButtons);
            ListBox start = disableMoveButtons ? toLoadList : availableList;
            // A null list gives an empty list box instead of an exception.
            start.Items.AddRange((types ?? new List<string>()).Cast<object>().ToArray());
            importedList.Items.AddRange((importedTypes ?? new List<string>()).Cast<object>().ToArray());
        }

        private void InitializeComponent(string familyName, bool moveEnabled)
        {
            Text = "Load types of " + familyName;
            ClientSize = new Size(520, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            AddLabel("Available types:", 12, 12);
            AddLabel("Types to load:", 298, 12);
            AddLabel("Already loaded:", 12, 234);
            availableList = AddList(12, 32, 210);
            toLoadList = AddList(298, 32, 210);
            importedList = AddList(12, 254, 496);
            importedList.Height = 95;
            importedList.SelectionMode = SelectionMode.None;

            AddButton(">", 236, 60, moveEnabled, (s, e) => MoveItems(availableList, toLoadList, false));
            AddButton(">>", 236, 95, moveEnabled, (s, e) => MoveItems(availableList, toLoadList, true));
            AddButton("<", 236, 130, moveEnabled, (s, e) => MoveItems(toLoadList, availableList, false));
            AddButton("<<", 236, 165, moveEnabled, (s, e) => MoveItems(toLoadList, availableList, true));

            Button ok = AddButton("OK", 352, 362, true, (s, e) => Confirm());
            Button cancel = AddButton("Cancel", 433, 362, true, null);
            ok.Width = cancel.Width = 75;
            ok.DialogResult = DialogResult.OK;
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddLabel(string text, int x, int y)
        {
            Controls.Add(new Label { Text = text, Location = new Point(x, y), AutoSize = true });
        }

        private ListBox AddList(int x, int y, int width)
        {
            var list = new ListBox { Location = new Point(x, y), Size = new Size(width, 190) };
            list.SelectionMode = SelectionMode.MultiExtended;
            Controls.Add(list);
            return list;
        }

        private Button AddButton(string text, int x, int y, bool enabled, EventHandler click)
        {
            var button = new Button { Text = text, Location = new Point(x, y), Size = new Size(48, 25), Enabled = enabled };
            if (click != null)
            {
                button.Click += click;
            }
            Controls.Add(button);
            return button;
        }

        private static void MoveItems(ListBox from, ListBox to, bool all)
        {
            // Copied with ToList first, because removing entries from Items while enumerating it
            // or its SelectedItems would change the collection under the enumerator.
            var items = (all ? from.Items.Cast<object>() : from.SelectedItems.Cast<object>()).ToList();
            foreach (var item in items)
            {
                from.Items.Remove(item);
                // Moved entries go to the end of the target list, so the to-load order follows the
                // order of moves.
                to.Items.Add(item);
            }
        }

        private void Confirm()
        {
            // Runs from the OK click handler before the button's DialogResult closes the form; an
            // empty to-load list still closes with OK but leaves importedElements false.
            elementTypeToImport = toLoadList.Items.Cast<object>().Select(i => i.ToString()).ToList();
            importedElements = elementTypeToImport.Count > 0;
        }
    }
}
