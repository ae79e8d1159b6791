using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The services share static state and the INETPUB setting, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class Db
	{
		// Makes every database afresh from InetPub's scripts in a new folder and points INETPUB at it.
		public static void Fresh([CallerFilePath] string source = "")
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			foreach (string script in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(source), "../InetPub"), "*.sql"))
				Process.Start("sqlite3", "\"" + Path.Combine(dir, Path.GetFileNameWithoutExtension(script)) + ".mdb\" \".read '" + script + "'\"").WaitForExit();
			Environment.SetEnvironmentVariable("INETPUB", dir);
		}
	}
}
