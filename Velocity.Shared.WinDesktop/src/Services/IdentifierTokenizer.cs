using System;
using System.IO;
using Lucene.Net.Analysis;
using ICharTermAttribute = Lucene.Net.Analysis.TokenAttributes.ICharTermAttribute;
using Lucene.Net.Util;

namespace Velocity.Shared.WinDesktop.Services {
	public sealed class IdentifierTokenizer : Tokenizer {
		private readonly ICharTermAttribute _termAttr;
		private readonly char[] _buffer = new char[255];

		public IdentifierTokenizer(TextReader input)
			: base(input) {
			_termAttr = AddAttribute<ICharTermAttribute>();
		}

		/// <summary>
		/// 65535 is the char cast of -1 returned by Peek at end of input. Tokens split before
		/// capitals and at '_', ' ' and ':', so "getFoo_bar" gives get, foo, bar.
		/// </summary>
		public override bool IncrementToken() {
			ClearAttributes();
			var ch = (char)m_input.Peek();
			while (ch != 65535 && (GetCharType(ch) & CharType.SkipChar) > 0) {
				m_input.Read();
				ch = (char)m_input.Peek();
			}

			if (ch == 65535)
				return false;

			var count = 0;
			do {
				ch = (char)m_input.Read();
				// The buffer is fixed at 255 chars; a longer run without separators throws
				// IndexOutOfRangeException.
				_buffer[count++] = Char.ToLower(ch);
				ch = (char)m_input.Peek();
			} while (ch != 65535 && (GetCharType(ch) & CharType.StopChar) == 0);

			_termAttr.CopyBuffer(_buffer, 0, count);

			return true;
		}

		private CharType GetCharType(char ch) {
			if (Char.IsUpper(ch))
				return CharType.StopChar;

			if (ch == '_' || ch == ' ' || ch == ':')
				return CharType.StopAndSkipChar;

			return CharType.Normal;
		}

		[Flags]
		private enum CharType {
			Normal = 0,
			StopChar = 1,
			SkipChar = 2,
			/// <summary>
			/// Skip characters also end a token, which the flag combination expresses.
			/// </summary>
			StopAndSkipChar = 3
		}
	}
}
