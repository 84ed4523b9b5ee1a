/*
 * Describes a clickable backstage entry: its caption, enabled state, the action it runs when
 * chosen, its key tip and its image identifier.
 */
namespace Velocity.Shared.Framework
{
    using System;

    public class BackstageButtonItemViewModel : BackstageItemViewModel
    {
        public string Caption { get; set; }

        public bool IsEnabled { get; set; }

        public Action Action { get; set; }

        public string KeyTip { get; set; }

        public string ImageId { get; set; }
    }
}
