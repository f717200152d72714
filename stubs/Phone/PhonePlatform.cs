// Stand-in for the phone that hosts the app (an Android phone) and its Xamarin.Forms platform:
// the main thread, a ticker that is off (so animations end at once), sizes for the views, the
// system resources, the wake lock and where a view is on the screen. It does what the phone does
// for the app, and no more.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FENRATRA;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The phone's main thread: runs what the app posts to it and counts the async void handlers
    /// still running, so the phone knows when the app is done with a command.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        public Thread Thread { get; } = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            queue.Add(() => { });
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs posted work until no handler is running and nothing is queued.</summary>
        public void RunUntilIdle(TimeSpan limit)
        {
            var deadline = DateTime.UtcNow + limit;
            while (true)
            {
                while (queue.TryTake(out var work))
                    work();
                if (Volatile.Read(ref operations) == 0)
                    return;
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !queue.TryTake(out var next, left))
                    throw new TimeoutException("the app did not finish within " + limit);
                next();
            }
        }
    }

    class PhoneTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;

        public PlatformServices(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread.Thread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri)
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Run(async () =>
            {
                var again = true;
                while (again)
                {
                    await Task.Delay(interval);
                    var done = new TaskCompletionSource<bool>();
                    BeginInvokeOnMainThread(() => done.SetResult(callback()));
                    again = await done.Task;
                }
            });
        }

        public void QuitApplication()
        {
        }

        /// <summary>The size a native view asks for: what the app requests, else a small default.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(100, widthConstraint);
            var height = view.HeightRequest >= 0 ? view.HeightRequest : 40;
            return new SizeRequest(new Size(width, height));
        }
    }

    /// <summary>The phone's screen: 1080 x 1920 pixels at density 3.</summary>
    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The phone's wake lock, held once the app asks for it.</summary>
    public class PhoneWakeLock : IWakeLockService
    {
        public static bool Held { get; set; }

        public void WakeLock() => Held = true;
    }

    /// <summary>
    /// Where a view is on the phone's screen, in the screen's units: its laid-out bounds added to
    /// those of its parents, a list row's place in its list included (the rows above it).
    /// </summary>
    public class PhoneViewLocationFetcher : IViewLocationFetcher
    {
        public Point GetCoordinates(VisualElement view)
        {
            double x = 0, y = 0;
            for (Element element = view; element != null; element = element.Parent)
            {
                if (element is VisualElement visual)
                {
                    x += visual.X;
                    y += visual.Y;
                }
                else if (element is Cell cell && cell.Parent is ListView list)
                {
                    y += list.TemplatedItems.TakeWhile(row => row != cell).Sum(row => ((ViewCell)row).View.Height);
                }
            }
            return new Point(x, y);
        }
    }
}
