// The console start: plays Unity's part. It registers the scenes' builders, loads the first scene,
// runs the frame loop at a fixed step and takes input lines (see README).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		ConsoleHost xHost = new ConsoleHost(Console.Out);
		xHost.Boot();
		string sLine;
		while (!xHost.Quit && (sLine = Console.ReadLine()) != null)
		{
			xHost.Execute(sLine);
		}
		return 0;
	}
}
