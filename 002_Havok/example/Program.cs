// A caller of the Havok.Vdb library: switches error types and ids off and on, and reads the clock.
using System;
using Havok.Vdb;

Console.WriteLine($"type {Error.NetworkConnectionTimedOut} enabled: {Error.IsTypeEnabled(Error.NetworkConnectionTimedOut)}");
// Each type is printed, switched off, then switched back on, so the filter ends in the state it
// began in.
Error.SetTypeIsEnabled(Error.NetworkConnectionTimedOut, false);
Console.WriteLine($"after switching it off: {Error.IsTypeEnabled(Error.NetworkConnectionTimedOut)}");
Error.SetTypeIsEnabled(Error.NetworkConnectionTimedOut, true);
Console.WriteLine($"after switching it on: {Error.IsTypeEnabled(Error.NetworkConnectionTimedOut)}");

Console.WriteLine($"id 1001 enabled: {Error.IsEnabled(1001)}");
Error.SetIsEnabled(1001, false);
// Id 1002 is printed beside 1001 to show the state of an id that was not switched.
Console.WriteLine($"after switching it off: {Error.IsEnabled(1001)}; id 1002: {Error.IsEnabled(1002)}");
Error.SetIsEnabled(1001, true);
Console.WriteLine($"after switching it on: {Error.IsEnabled(1001)}");

ulong start = Clock.GetTickCount();
System.Threading.Thread.Sleep(100);
ulong ticks = Clock.GetTickCount() - start;
// Multiplying by 1000.0 turns the arithmetic floating-point, so the division does not truncate;
// for example, 1,000,000 ticks at 10,000,000 a second gives 100 ms.
Console.WriteLine($"slept {ticks} ticks at {Clock.GetTicksPerSecond()} ticks a second: {ticks * 1000.0 / Clock.GetTicksPerSecond():0} ms");
