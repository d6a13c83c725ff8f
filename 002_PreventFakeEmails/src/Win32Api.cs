using System;
using System.Windows.Forms;

namespace PreventFakeEmails
{
	/// <summary>
	/// The form's one call of user32's ShowWindow, done through Windows Forms itself on the form
	/// behind the handle, so that it works where there is no user32.dll.
	/// </summary>
	public class Win32Api
	{
		public enum ShowWindowCommands
		{
			Restore = 9
		}

		public static void ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow)
		{
			Form form = Control.FromHandle(hWnd) as Form;
			if(form != null && nCmdShow == ShowWindowCommands.Restore)
			{
				form.WindowState = FormWindowState.Normal;
			}
		}
	}
}
