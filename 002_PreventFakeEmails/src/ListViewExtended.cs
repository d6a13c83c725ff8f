using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ExtendedControls
{
	/// <summary>
	/// The accounts list: it brings its four columns (mailbox name, POP3 user name, password, POP3
	/// server) and edits a cell in place. A double-click on a cell opens a text box over it; Enter
	/// or leaving the text box commits, Escape cancels. In the password column the text box hides
	/// what is typed, the typed text goes into the row's Tag and the cell keeps its asterisks.
	/// </summary>
	public class ListViewExtended : System.Windows.Forms.ListView
	{
		private const int columnPassword = 2;
		private System.Windows.Forms.TextBox textBoxEditor;
		private ListViewItem editedItem;
		private int editedColumn;

		public ListViewExtended(IContainer container)
		{
			container.Add(this);
			this.Columns.Add("MailBox Name", 80);
			this.Columns.Add("User Name", 80);
			this.Columns.Add("Password", 80);
			this.Columns.Add("POP3 Server", 80);
			this.textBoxEditor = new System.Windows.Forms.TextBox();
			this.textBoxEditor.Visible = false;
			this.textBoxEditor.KeyDown += new KeyEventHandler(this.textBoxEditor_KeyDown);
			this.textBoxEditor.Leave += new System.EventHandler(this.textBoxEditor_Leave);
			this.Controls.Add(this.textBoxEditor);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			ListViewHitTestInfo hit = this.HitTest(e.Location);
			if(hit.Item == null)
			{
				return;
			}
			int left = hit.Item.Bounds.Left;
			for(int column = 0; column < this.Columns.Count; column++)
			{
				if(e.X < left + this.Columns[column].Width)
				{
					this.BeginEdit(hit.Item, column, new Rectangle(left, hit.Item.Bounds.Top, this.Columns[column].Width, hit.Item.Bounds.Height));
					return;
				}
				left += this.Columns[column].Width;
			}
		}

		private void BeginEdit(ListViewItem item, int column, Rectangle cell)
		{
			this.editedItem = item;
			this.editedColumn = column;
			this.textBoxEditor.UseSystemPasswordChar = column == columnPassword;
			this.textBoxEditor.Text = column == columnPassword ? (string)item.Tag : item.SubItems[column].Text;
			this.textBoxEditor.Bounds = cell;
			this.textBoxEditor.Visible = true;
			this.textBoxEditor.BringToFront();
			this.textBoxEditor.Focus();
			this.textBoxEditor.SelectAll();
		}

		private void EndEdit(bool commit)
		{
			ListViewItem item = this.editedItem;
			if(item == null)
			{
				return;
			}
			this.editedItem = null;
			this.textBoxEditor.Visible = false;
			if(commit && this.editedColumn == columnPassword)
			{
				item.Tag = this.textBoxEditor.Text;
			}
			else if(commit)
			{
				item.SubItems[this.editedColumn].Text = this.textBoxEditor.Text;
			}
			this.Focus();
		}

		private void textBoxEditor_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				this.EndEdit(e.KeyCode == Keys.Enter);
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
		}

		private void textBoxEditor_Leave(object sender, System.EventArgs e)
		{
			this.EndEdit(true);
		}
	}
}
