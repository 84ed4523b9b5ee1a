/*
 * Holds the display and install state of one docset in the download list. State and
 * DownloadProgress setters route through SetProperty with the property's name, while the other
 * properties are plain. LockAsync hands out an async lock so that operations on the same docset
 * can be run one at a time.
 */
using System;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;

namespace Velocity.Shared.ViewModels
{
    public class DocsetViewModel : NotifyPropertyChangedBase
    {
        private DocsetState _state;
        private readonly AsyncLock _lock = new AsyncLock();
        private int _downloadProgress;

        public string Title { get; set; }
        public string ImageId { get; set; }
        public DocsetState State
        {
            get { return _state; }
            set { this.SetProperty(ref _state, "State", value); }
        }

        public int DownloadProgress
        {
            get { return _downloadProgress; }
            set { this.SetProperty(ref _downloadProgress, "DownloadProgress", value); }
        }

        public string Version { get; set; }
        public string AvailableVersion { get; set; }

        /// <summary>
        /// The returned IDisposable holds the lock; callers await it and dispose it to let the next
        /// waiter in.
        /// </summary>
        public Task<IDisposable> LockAsync()
        {
            return _lock.LockAsync();
        }
    }
}
