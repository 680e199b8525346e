// The game server stand-in (issue "Game server stand-in in stubs/GameServer" fills it in).
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.Error.WriteLine("The game server stand-in is not written yet.");
        return 1;
    }
}
