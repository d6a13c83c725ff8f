using System;
using System.Windows.Forms;

namespace ExtendedControls
{
	/// <summary>
	/// The report box, whose text the form's start and check threads set: it hands each such set
	/// on to the thread that made the box, since under Mono a text box whose text is set from
	/// another thread while that thread works on it fails.
	/// </summary>
	public class TextBoxExtended : System.Windows.Forms.TextBox
	{
		// A window of the box's thread that is never made again, so that it can always take a set.
		private readonly Control owner = new Control();

		public TextBoxExtended()
		{
			this.owner.CreateControl();
		}

		public override string Text
		{
			set
			{
				if(this.owner.InvokeRequired)
				{
					this.owner.Invoke(new Action(() => base.Text = value));
				}
				else
				{
					base.Text = value;
				}
			}
		}
	}
}
