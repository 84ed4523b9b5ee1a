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
		public override DocIdSet GetDocIdSet(AtomicReaderContext context, IBits acceptDocs) {
			var reader = context.AtomicReader;
			var bitSet = new OpenBitSet(reader.MaxDoc);
			foreach (var docsetKey in _docsetKeys) {
				// Keys are indexed as prefix-coded ints, so the lookup term must be encoded the
				// same way.
				var prefixCoded = new BytesRef(NumericUtils.BUF_SIZE_INT32);
				NumericUtils.Int32ToPrefixCoded(docsetKey, 0, prefixCoded);
				var termDocs = reader.GetTermDocsEnum(new Term("DocsetKey", prefixCoded));
				while (termDocs != null && termDocs.NextDoc() != DocIdSetIterator.NO_MORE_DOCS) {
					bitSet.Set(termDocs.DocID);
				}
			}

			return BitsFilteredDocIdSet.Wrap(bitSet, acceptDocs);
		}
	}
}
