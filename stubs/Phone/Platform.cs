// Stand-in for the phone's Xamarin.Forms platform: the UI loop, the animation ticker and the platform services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneStandIn
{
    // The phone's main thread: work posted from anywhere runs here, one item at a time.
    class UiLoop : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        public readonly Thread Thread = Thread.CurrentThread;
        public int AsyncVoids; // async void methods (event handlers) not yet finished

        public void Post(Action action)
        {
            lock (queue) { queue.Enqueue(action); Monitor.Pulse(queue); }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref AsyncVoids);
        public override void OperationCompleted() => Interlocked.Decrement(ref AsyncVoids);
        public override SynchronizationContext CreateCopy() => this;

        public Action Take(int waitMs)
        {
            lock (queue)
            {
                if (queue.Count == 0 && waitMs > 0) Monitor.Wait(queue, waitMs);
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }
    }

    // Animations: each step moves them 16 ms on, as fast as the loop goes.
    class PhoneTicker : Ticker
    {
        public bool On;
        protected override void EnableTimer() => On = true;
        protected override void DisableTimer() => On = false;
        /// <summary>
        /// Each step reports 16 ms however much real time has passed, whereas a device ticker
        /// reports the time that actually elapsed between frames.
        /// </summary>
        public void Step() => SendSignals(16);
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != Phone.Loop.Thread;
        public void BeginInvokeOnMainThread(Action action) => Phone.Loop.Post(action);
        public Ticker CreateTicker() => Phone.Ticker;
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Append(typeof(NewTeacher.App).Assembly).Distinct().ToArray();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        /// <summary>
        /// The uri is never fetched and the result is always an empty stream, where a device
        /// platform downloads the content.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => null;
        public void OpenUriAction(Uri uri) => Console.WriteLine($"open {uri}");
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.AddTimer(interval, callback);
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Only prints, and the app keeps running, where a device platform closes the app.
        /// </summary>
        public void QuitApplication() => Console.WriteLine("quit");
        /// <summary>
        /// Gives a fixed 100 by 40 for every view and ignores both constraints, where a device
        /// measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Console output also kept, so that Phone.Screen holds what a command printed.
    class Tee : TextWriter
    {
        public readonly TextWriter Out;
        public readonly StringBuilder Log = new StringBuilder();
        public Tee(TextWriter output) { Out = output; }
        public override Encoding Encoding => Out.Encoding;
        public override void Write(char value) { Out.Write(value); Log.Append(value); }
        public override void Write(string value) { Out.Write(value); Log.Append(value); }
        public override void Flush() => Out.Flush();
    }
}
