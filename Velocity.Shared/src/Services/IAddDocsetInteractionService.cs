/*
 * Reports failures while listing families, reading feed info or downloading, each returning a bool
 * decision.
 */
using System;

namespace Velocity.Shared.Services
{
    public interface IAddDocsetInteractionService
    {
        bool OnGetDocsetGetFamiliesException(string providerTitle, Exception e);
        bool OnGetFeedInfoException(string docsetTitle, Exception e);
        bool OnDownloadException(string docsetTitle, Exception e);
    }
}
