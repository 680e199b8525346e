/*
 * Reserved symbol strings: "*" for any, "#" and "B" for blank, and "JP" for jackpot.
 */
namespace Assets.Scripts
{
	public static class UniqueSymbols
	{
		public const string Any = "*";
		public const string Blank = "#";
		public const string BlankNew = "B";
		public const string Jackpot = "JP";
	}
}
