// The start: the player (issue "The start: the player" fills it in).
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.Error.WriteLine("The player is not written yet.");
        return 1;
    }
}
