/*
 * Builds a Docset from a docset library entry.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetFactory
    {
        Docset CreateDocset(DocsetLibraryEntry dsle);
    }
}
