// Usage: dotnet run --project example -- RXWINDOW ZONE BAUDRATE DATABITS PARITY STOPBITS
// Then one line a signal on standard input: "ENABLE 1", "TX$ text" or "FM_SWT_MOD_$ text",
// where \r and \n stand for CR and LF. Each text the module sends is printed as "SIGNAL text".
using System;
using Example;

var module = Host.Start(args, (signal, text) =>
    Console.WriteLine(signal + " " + text.Replace("\r", "\\r").Replace("\n", "\\n")));
string line;
while ((line = Console.ReadLine()) != null)
{
    int space = line.IndexOf(' ');
    if (space > 0)
        Host.Input(module, line.Substring(0, space), line.Substring(space + 1).Replace("\\r", "\r").Replace("\\n", "\n"));
}
