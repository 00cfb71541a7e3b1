// Stand-in: a FIX 4.4 counterparty (the broker's side) for the FIX connector's runs and tests, on QuickFIXn's
// acceptor. It listens on 127.0.0.1 only and stops after the given seconds; it prints every message it receives.
using FixCounterparty;

var port = args.Length > 0 ? int.Parse(args[0]) : 19876;
var seconds = args.Length > 1 ? int.Parse(args[1]) : 60;
var target = args.Length > 2 ? args[2] : "run-login";
var sender = args.Length > 3 ? args[3] : "INET";

using var counterparty = Counterparty.Start(port, sender, target, Console.Out);
Console.WriteLine($"FIX counterparty {sender} for {target} on 127.0.0.1:{port} for {seconds}s");
Thread.Sleep(TimeSpan.FromSeconds(seconds));
