using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.NGram;
using Lucene.Net.Util;

namespace Velocity.Shared.WinDesktop.Services {
	public class IdentifierAnalyzer : Analyzer {
		protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader) {
			var lowerCaseTokenizer = new LowerCaseTokenizer(LuceneVersion.LUCENE_48, reader);
			// Lowercased letter runs become 1- to 3-character grams, so "Abc" gives a, b, c, ab,
			// bc, abc.
			return new TokenStreamComponents(lowerCaseTokenizer, new NGramTokenFilter(LuceneVersion.LUCENE_48, lowerCaseTokenizer, 1, 3));
		}
	}
}
