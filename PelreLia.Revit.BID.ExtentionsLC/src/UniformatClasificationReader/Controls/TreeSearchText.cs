using System;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Controls
{
    /// <summary>
    /// A search box for a classification tree: the browser it is given to selects the first
    /// node whose text contains what is typed.
    /// </summary>
    public class TreeSearchText : UserControl
    {
        private readonly TextBox _textBox;

        public event EventHandler SearchTextChanged;

        public TreeSearchText()
        {
            _textBox = new TextBox { Dock = DockStyle.Fill, Name = "textBoxSearch" };
            _textBox.TextChanged += (s, e) =>
            {
                if (SearchTextChanged != null)
                    SearchTextChanged(this, e);
            };
            Controls.Add(_textBox);
            Height = _textBox.Height;
        }

        public string SearchText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }
    }
}
