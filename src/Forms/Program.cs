using System;
using System.Windows.Forms;

namespace CybeDor.Forms
{
	/// <summary>
	/// Starts the CybeDor tool.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
