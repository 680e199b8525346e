namespace Assets.Scripts
{
    /// <summary>
    /// The cells of one reel after a spin, top to bottom, as SpinResultGenerator fills them: six
    /// cells, the reel stop in the middle row at index 3. ReelManager lands cell i in its rest slot i.
    /// </summary>
    public class ReelResult
    {
        public CellResult[] Cells { get; set; }
    }
}
