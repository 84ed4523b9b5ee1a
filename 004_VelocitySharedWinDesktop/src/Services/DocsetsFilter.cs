using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Util;

namespace Velocity.Shared.WinDesktop.Services {
	public class DocsetsFilter : Filter {
		private readonly int[] _docsetKeys;

		public DocsetsFilter(int[] docsetKeys) {
			_docsetKeys = docsetKeys;
		}

		/// <summary>
		/// Marks every document whose DocsetKey matches any of the keys; an empty key array matches
		/// nothing.
		/// </summary>
		public override DocIdSet GetDocIdSet(IndexReader reader) {
			var bitSet = new OpenBitSet(reader.MaxDoc);
			foreach (var docsetKey in _docsetKeys) {
				// Keys are indexed as prefix-coded ints, so the lookup term must be encoded the
				// same way.
				var termDocs = reader.TermDocs(new Term("DocsetKey", NumericUtils.IntToPrefixCoded(docsetKey)));
				while (termDocs.Next()) {
					bitSet.Set(termDocs.Doc);
				}
			}

			return bitSet;
		}
	}
}
