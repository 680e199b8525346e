/*
 * One reel cell's outcome, with a one-line text form for logs.
 */
namespace Assets.Scripts
{
    using System.Text;

    public class CellResult
    {
        public string SymbolName;

        public int ResultInPhysical;

        public bool IsWild;

        public bool IsScatter;

        /// <summary>
        /// The output is indented and ends with a comma and a newline, so several cells can be
        /// appended one after another into a readable list.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("        Cell {");
            sb.Append("Symbol Name: " + this.SymbolName);
            sb.Append(", Result In Physical: " + this.ResultInPhysical);
            sb.Append(", Is Wild: " + this.IsWild);
            sb.Append(", Is Scatter: " + this.IsScatter);
            sb.AppendLine("},");

            return sb.ToString();
        }
    }
}
