/*
 * Holds one candidate pay line: its index, its symbols and the win details that are filled in
 * after construction, with a text dump for logging.
 */
namespace Assets.Scripts
{
    using System.Collections.Generic;
    using System.Text;

    using BRIRENEX.Common.Extensions;

    public class CandidateWinningLine
    {
        /// <summary>
        /// The symbol list is stored as the same reference, so later changes by the caller show up
        /// here.
        /// </summary>
        public CandidateWinningLine(int winningLineIndex, List<string> lineSymbols)
        {
            this.LineIndex = winningLineIndex;
            this.LineSymbols = lineSymbols;

        }

        public int LineIndex { get; private set; }

        public IList<int> LineIndices;

        public long LineWinAmount;

        public bool IsWinLine;

        /// <summary>
        /// Starts as null.
        /// </summary>
        public string SpecialAnySymbol = null;

        public List<string> LineSymbols { get; private set; }

        /// <summary>
        /// The dump covers the index, the symbols, the amount and the flag; LineIndices and
        /// SpecialAnySymbol are not printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[CandidateWinningLine]");
            sb.AppendLine("LineIndex: " + this.LineIndex);

            // The symbol block, one symbol per line, is written only when this check passes.
            if (!this.LineSymbols.IsNullOrEmpty())
            {
                sb.AppendLine("LineSymbols:");

                for (int i = 0; i < this.LineSymbols.Count; i++)
                {
                    sb.AppendLine(this.LineSymbols[i]);
                }
            }

            sb.AppendLine("LineWinAmount: " + this.LineWinAmount);

            sb.AppendLine("IsWinLine: " + this.IsWinLine);

            return sb.ToString();
        }
    }
}
