/*
 * Plain mutable fields holding a Lexer reference and integer state values.
 */
namespace LitJson
{
    internal class FsmContext
    {
        public bool Return;
        public int NextState;
        public Lexer L;
        public int StateStack;
    }

}
