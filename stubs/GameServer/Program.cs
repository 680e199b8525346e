// The game server stand-in: the console start. `--port N` (default 9080) on 127.0.0.1, until killed.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 9080;
            int index = Array.IndexOf(args, "--port");
            if (index >= 0 && (index + 1 >= args.Length || !int.TryParse(args[index + 1], out port)))
            {
                Console.Error.WriteLine("usage: GameServer [--port N]");
                return 2;
            }

            var server = new GameServerStandIn();
            server.Start(port);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + server.Port + "/VegasSlots/");
            server.WaitForShutdown();
            return 0;
        }
    }
}
