/*
 * Starts the WinForms main window and passes it the command-line arguments through
 * CommandParameter.
 */
using LanraVia;
using System;
using System.Windows.Forms;

namespace CyterixCompiler
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			var x = new frmMain { CommandParameter = args };
			Application.Run(x);
		}
	}
}
