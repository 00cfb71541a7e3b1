// Stand-in: a FIX 4.4 counterparty (the broker's side) for the FIX connector's runs and tests, on QuickFIXn's
// acceptor. It listens on 127.0.0.1 only and stops after the given seconds; it prints every message it receives. It
// answers from the input file that FIX_INPUT names (see Input.cs).
//   FIX_INPUT=FILE FixCounterparty PORT SECONDS OURID:THEIRID [OURID:THEIRID ...]
using FixCounterparty;

var port = int.Parse(args[0]);
var seconds = int.Parse(args[1]);
var sessions = args.Skip(2).Select(a => a.Split(':')).Select(p => (p[0], p[1])).ToArray();

using var counterparty = Counterparty.Start(port, sessions, Console.Out);
Console.WriteLine($"FIX counterparty on 127.0.0.1:{port} for {seconds}s: {string.Join(", ", args.Skip(2))}");
Thread.Sleep(TimeSpan.FromSeconds(seconds));
