/*
 * Holds file-dialog filter types, each a description, extension patterns and an optional tag, plus
 * the arguments for an open-file dialog; GetFilterForTypes flattens the types into one filter
 * string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velocity.Shared.Services
{
	public sealed class FileDialogFileType
	{
		public FileDialogFileType(string description, string[] extension, object tag = null)
		{
			Description = description;
			Extensions = extension;
			Tag = tag;
		}

		public string Description { get; private set; }

		public string[] Extensions { get; private set; }

		public object Tag { get; private set; }

		public static string GetFilterForTypes(IEnumerable<FileDialogFileType> types)
		{
			// Example: ("Text", ["*.txt","*.log"]) and ("All", ["*.*"]) give
			// "Text|*.txt;*.log|All|*.*".
			return string.Join("|", types.Select(a => string.Join("|", a.Description, string.Join(";", a.Extensions))));
		}
	}

	public class OpenFileDialogInputArgs
	{
		public FileDialogFileType[] Types { get; set; }

		public string FilePath { get; set; }

		public bool AllowMultipleFiles { get; set; }
	}
}
