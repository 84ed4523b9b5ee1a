/*
 * Gives subclasses a cursor with one character of lookahead over a string. _ch holds the current
 * character, or '\0' past the end. The helpers consume text up to a delimiter, match single
 * characters, or shorten the visible end. A shared StringBuilder collects each token and is
 * cleared before it is returned.
 */
namespace Velocity.Shared.Support
{
    using System.Linq;
    using System.Text;

    public class MiniParser
    {
        private readonly string _text;
        private int _index;
        private int _length;
        private char _ch;
        private readonly StringBuilder _sb = new StringBuilder();

        public MiniParser(string text)
        {
            _text = text;

            _length = text.Length;
            // Starting at -1 lets the following NextChar load the first character; empty text is
            // done at once.
            _index = -1;
            NextChar();
        }

        protected bool IsDone()
        {
            return _index >= _length;
        }

        protected void NextChar()
        {
            ++_index;
            _ch = ((_index < _length) ? _text[_index] : '\0');
        }

        protected string StringUntilDone()
        {
            while (IsDone() == false)
            {
                _sb.Append(_ch);
                NextChar();
            }
            
            string result = _sb.ToString();
            _sb.Clear();

            return result;
        }
        
        /// <summary>
        /// Stops before the delimiter without consuming it: on "ab:c" with ':' it returns "ab" and
        /// leaves ':' current; without a delimiter it reads to the end.
        /// </summary>
        protected string StringUntil(char ch)
        {
            while (IsDone() == false && ch != _ch)
            {
                _sb.Append(_ch);
                NextChar();
            }

            string result = _sb.ToString();
            _sb.Clear();
            
            return result;
        }

        protected string StringUntil(char[] chs)
        {
            while (IsDone() == false && chs.Any(a => a == _ch) == false)
            {
                _sb.Append(_ch);
                NextChar();
            }

            string result = _sb.ToString();
            _sb.Clear();

            return result;
        }

        protected char PeekChar
        {
            get { return _ch; }
        }

        /// <summary>
        /// Consumes the current character only when it matches; past the end it always returns
        /// false.
        /// </summary>
        protected bool Char(char ch)
        {
            if (IsDone())
            {
                return false;
            }

            bool result = (_ch == ch);
            if (result)
            {
                NextChar();
            }

            return result;
        }

        protected char GetLastChar()
        {
            return _length > 0 ? _text[_length - 1] : '\0';
        }

        /// <summary>
        /// Shrinks the logical length so IsDone and GetLastChar treat the final character as
        /// absent; _ch is not reloaded.
        /// </summary>
        protected void TrimLastChar()
        {
            --_length;
        }
    }
}
