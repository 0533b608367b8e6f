// Stands in for the phone in a person's hand: starts the app's launcher activity on the Android stand-in,
// prints the screen, then reads one command a line from standard input and prints the screen after each.
using System;
using System.Globalization;
using Android.Device;

static class Program
{
	const string Help = @"commands:
  tap ID               tap a view (ID, or ID[n] for its n-th shown copy, from 0)
  type ID TEXT         type TEXT into a field
  enter ID             press Enter in a field
  row ID N             tap row N (from 0) of a list
  back                 press back
  button TEXT          press a dialog's button
  gps LAT LON          set the GPS fix
  network on|off       switch the network
  pin TITLE            tap the map pin with that title
  window               tap the open pin window
  move LAT LON         move the map's centre
  page ID              show a web view's page
  screen               show the screen again
  quit";

	static int Main()
	{
		Phone.Start();
		Console.Write(Phone.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] word = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (word.Length == 0)
				continue;
			string rest = word.Length > 1 ? word[1].Trim() : "";
			string[] args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (word[0])
				{
					case "tap": Phone.Tap(rest); break;
					case "type": Phone.Type(args[0], args.Length > 1 ? args[1] : ""); break;
					case "enter": Phone.Enter(rest); break;
					case "row": Phone.TapRow(args[0], int.Parse(args[1])); break;
					case "back": Phone.Back(); break;
					case "button": Phone.PressButton(rest); break;
					case "gps": Phone.SetLocation(Number(args[0]), Number(args[1])); break;
					case "network": Phone.SetNetwork(rest == "on"); break;
					case "pin": Phone.TapPin(rest); break;
					case "window": Phone.TapPinWindow(); break;
					case "move": Phone.MoveMap(Number(args[0]), Number(args[1])); break;
					case "page": Console.WriteLine(Phone.WebPage(rest)); continue;
					case "screen": break;
					case "quit": case "exit": return 0;
					default: Console.WriteLine(Help); continue;
				}
			}
			catch (Exception e)
			{
				// The device's own refusals read as a message; what the app's code threw, with its stack.
				Console.WriteLine("error: " + (e.InnerException != null || e.TargetSite?.DeclaringType?.Assembly != typeof(Phone).Assembly ? e.ToString() : e.Message));
			}
			Console.Write(Phone.Screen());
		}
		return 0;
	}

	static double Number(string s)
	{
		return double.Parse(s, CultureInfo.InvariantCulture);
	}
}
