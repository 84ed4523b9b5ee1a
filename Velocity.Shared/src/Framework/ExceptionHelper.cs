using System;

namespace Velocity.Shared.Framework
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of the innermost exception, which names the actual cause; outer ones such
        /// as AggregateException or HttpRequestException only say that something failed.
        /// </summary>
        public static string GetUserMessage(this Exception e)
        {
            return e.GetBaseException().Message;
        }
    }
}
