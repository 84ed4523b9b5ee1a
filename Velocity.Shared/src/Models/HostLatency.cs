/*
 * Records a host request's duration in milliseconds and when it was measured.
 */
using System;

namespace Velocity.Shared.Models
{
    public class HostLatency
    {
        public int RequestLengthInMilliseconds { get; set; }
        public DateTimeOffset LastChecked { get; set; }
    }
}
