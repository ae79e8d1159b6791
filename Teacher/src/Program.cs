using System;
using System.Windows.Forms;

namespace Teacher
{
	public class Program
	{
		/// <summary>
		/// Teacher.exe &lt;activator&gt; &lt;wbName&gt; creates a board; Teacher.exe &lt;wbID&gt; &lt;member&gt; joins one.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			int wbID;
			if(int.TryParse(args[0], out wbID))
				Application.Run(new WBInk(wbID, args[1]));
			else
				Application.Run(new WBInk(args[0], args[1]));
		}
	}
}
