using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.NGram;

namespace Velocity.Shared.WinDesktop.Services {
	public class IdentifierAnalyzer : Analyzer {
		public override TokenStream TokenStream(string fieldName, TextReader reader) {
			var lowerCaseTokenizer = new LowerCaseTokenizer(reader);
			// Lowercased letter runs become 1- to 3-character grams, so "Abc" gives a, b, c, ab,
			// bc, abc.
			return new NGramTokenFilter(lowerCaseTokenizer, 1, 3);
		}
	}
}
