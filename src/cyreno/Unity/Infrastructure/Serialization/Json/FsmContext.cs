/*
 * Groups the lexer with next-state, return and state-stack values in one shared mutable object.
 */
namespace cyreno.Unity.Infrastructure.Serialization.Json
{
    internal class FsmContext {
        public Lexer Lex;
        public int NextState;
        public bool Return;
        public int StateStack;
    }
}
