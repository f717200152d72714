// Stand-in for the phone that hosts the app: it shows the app's pages as the renderers do
// (appearing and disappearing, layout at the screen's size, focus, alerts) and takes the user's
// touches as one command a line. Tests drive the app through the same calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SignaturePad.Forms;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone
    {
        /// <summary>The screen in device-independent units: 1080 x 1920 pixels at density 3.</summary>
        public static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);

        readonly TextWriter output;
        readonly MainThread mainThread = new MainThread();
        List<Page> shown = new List<Page>();
        Page mainPage;
        readonly Queue<bool> answers = new Queue<bool>();
        readonly Dictionary<ListView, List<object>> paintedRows = new Dictionary<ListView, List<object>>();
        long fingers;
        static Phone current;

        public Phone(TextWriter output)
        {
            this.output = output;
            System.Threading.SynchronizationContext.SetSynchronizationContext(mainThread);
            Device.PlatformServices = new PlatformServices(mainThread);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<FENRATRA.IWakeLockService, PhoneWakeLock>();
            DependencyService.Register<FENRATRA.IViewLocationFetcher, PhoneViewLocationFetcher>();
            // One phone answers the alerts: a new one (a test's) takes over from the last.
            if (current != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(current, Page.AlertSignalName);
            current = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
        }

        public Application App { get; private set; }

        /// <summary>The page the user sees: the top modal page, else the main page, down to its current page.</summary>
        public Page ShownPage => shown.LastOrDefault();

        /// <summary>Shows the app and starts it, as a tap on its icon does.</summary>
        public void Start(Func<Application> createApp)
        {
            Open(createApp);
            Do(() => App.SendStart());
        }

        /// <summary>Shows the app without starting it (a test that begins past the start).</summary>
        public void Open(Func<Application> createApp)
        {
            Do(() => App = createApp());
        }

        /// <summary>Runs one command line, as the user's touch, and waits for the app to finish.</summary>
        public void Run(string line)
        {
            output.WriteLine("> " + line);
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            string Rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "show": Show(); break;
                case "type": Do(() => Type(Find<InputView>(words[1]), Rest(2))); break;
                case "tap": Do(() => Tap(words[1])); break;
                case "pick":
                    var picker = Find<Picker>(words[1]);
                    Do(() => picker.SetValueFromRenderer(Picker.SelectedIndexProperty, picker.Items.IndexOf(Rest(2))));
                    break;
                case "date":
                    Do(() => Find<DatePicker>(words[1]).SetValueFromRenderer(DatePicker.DateProperty, DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture)));
                    break;
                case "tab":
                    var tabs = shown.OfType<TabbedPage>().Last();
                    Do(() => tabs.CurrentPage = tabs.Children[int.Parse(words[1])]);
                    break;
                case "select":
                    var list = Find<ListView>(words[1]);
                    Do(() => list.SetValueFromRenderer(ListView.SelectedItemProperty, Items(list)[int.Parse(words[2])]));
                    break;
                case "celltap": Do(() => CellTap(Find<ListView>(words[1]), int.Parse(words[2]), words[3])); break;
                case "draw":
                    var p = words.Skip(2).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    Do(() => Draw(words[1], new Point(p[0], p[1]), new Point(p[2], p[3])));
                    break;
                case "photo": ((Plugin.Media.MediaImplementation)Plugin.Media.CrossMedia.Current).NextPhoto = Path.GetFullPath(Rest(1)); break;
                case "answer":
                    foreach (var word in words.Skip(1))
                        answers.Enqueue(word == "yes");
                    break;
                case "back": Do(Back); break;
                case "sleep": Do(() => App.SendSleep()); break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }

        /// <summary>Runs a touch on the main thread, then lets the app finish and shows what it shows.</summary>
        public void Do(Action touch)
        {
            touch();
            for (var round = 0; round < 20; round++)
            {
                mainThread.RunUntilIdle(TimeSpan.FromMinutes(2));
                if (!Refresh() && !PaintRows())
                    break;
            }
        }

        /// <summary>Sends Appearing and Disappearing as pages come and go; true when the shown pages changed.</summary>
        bool Refresh()
        {
            if (App?.MainPage == null)
                return false;
            if (mainPage != App.MainPage)
            {
                // A new main page replaces the whole screen, modal pages included.
                mainPage = App.MainPage;
                while (mainPage.Navigation.ModalStack.Count > 0)
                    mainPage.Navigation.PopModalAsync(false);
            }
            var now = new List<Page> { mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage };
            while (now.Last() is IPageContainer<Page> container && container.CurrentPage != null)
                now.Add(container.CurrentPage);
            if (now.SequenceEqual(shown))
                return false;
            foreach (var gone in shown.Where(page => !now.Contains(page)).Reverse())
                gone.SendDisappearing();
            var before = shown;
            shown = now;
            foreach (var page in now)
                Enable(page);
            now[0].Layout(Screen);
            if (before.LastOrDefault() != now.Last())
                output.WriteLine("PAGE " + Title(now.Last()));
            foreach (var page in now.Where(page => !before.Contains(page)))
            {
                page.SendAppearing();
                // The renderers paint a canvas when its page comes on screen.
                foreach (var canvas in Views(page).OfType<SkiaSharp.Views.Forms.SKCanvasView>())
                    canvas.InvalidateSurface();
                foreach (var list in Views(page).OfType<ListView>())
                    paintedRows.Remove(list);
            }
            return true;
        }

        /// <summary>
        /// Lays out the rows on screen of the shown page's lists, at the list's width and its row
        /// height, and paints their canvases, as the renderers do when a list is shown or its items
        /// change; true when it painted.
        /// </summary>
        bool PaintRows()
        {
            var painted = false;
            foreach (var list in Views(ShownPage).OfType<ListView>())
            {
                var items = Items(list).Cast<object>().ToList();
                if (list.Width <= 0 || (paintedRows.TryGetValue(list, out var last) && last.SequenceEqual(items)))
                    continue;
                paintedRows[list] = items;
                painted = true;
                var top = 0.0;
                for (var row = 0; row < items.Count && top < list.Height; row++)
                {
                    var view = ((ViewCell)list.TemplatedItems[row]).View;
                    Enable(view);
                    var height = list.RowHeight > 0 ? list.RowHeight : view.Measure(list.Width, double.PositiveInfinity).Request.Height;
                    view.Layout(new Rectangle(0, 0, list.Width, height));
                    foreach (var canvas in Views(view).OfType<SkiaSharp.Views.Forms.SKCanvasView>())
                        canvas.InvalidateSurface();
                    top += height;
                }
            }
            return painted;
        }

        static string Title(Page page) => string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;

        /// <summary>Marks the page and its views as shown by a renderer, and answers their focus requests.</summary>
        void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                visual.FocusChangeRequested += (sender, args) =>
                {
                    visual.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, args.Focus);
                    args.Result = true;
                };
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        void OnAlert(Page page, AlertArguments alert)
        {
            output.WriteLine(("ALERT " + alert.Title + ": " + alert.Message).TrimEnd());
            // A phone holds the alert until the user taps a button; here it is answered at once,
            // with the next queued answer, or with yes when none is queued, and always with no
            // when the alert has no accept button.
            alert.SetResult(alert.Accept != null && (answers.Count == 0 || answers.Dequeue()));
        }

        void Type(InputView input, string text)
        {
            input.Focus();
            // The whole text arrives in one change, so TextChanged fires once, where typing on a
            // phone changes the text a key at a time.
            input.SetValueFromRenderer(InputView.TextProperty, text);
            input.Unfocus();
        }

        void Tap(string name)
        {
            var toolbarItem = shown.SelectMany(page => page.ToolbarItems).FirstOrDefault(item => item.Text == name);
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return;
            }
            var view = Find<View>(name);
            if (!view.IsEnabled)
                return;
            if (view is Button button)
                button.SendClicked();
            else if (view is Switch toggle)
                toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
            else
                view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        void CellTap(ListView list, int row, string name)
        {
            var cell = (ViewCell)list.TemplatedItems[row];
            var view = Views(cell.View).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.StyleId == name));
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First(g => g.StyleId == name).SendTapped(view);
        }

        void Draw(string name, Point from, Point to)
        {
            var element = Find<View>(name);
            if (element is SignaturePadView pad)
            {
                pad.Strokes.Add(new List<Point> { from, to });
                return;
            }
            Element tracked = element;
            while (!tracked.Effects.OfType<TouchEffect>().Any())
                tracked = tracked.Parent;
            var effect = tracked.Effects.OfType<TouchEffect>().First();
            var id = ++fingers;
            effect.OnTouchAction(tracked, new TouchActionEventArgs(id, TouchActionType.Pressed, from, true));
            // A finger dragged on a phone sends many Moved events along its path; here the stroke
            // goes straight from press to release in a single move.
            effect.OnTouchAction(tracked, new TouchActionEventArgs(id, TouchActionType.Moved, to, true));
            effect.OnTouchAction(tracked, new TouchActionEventArgs(id, TouchActionType.Released, to, false));
        }

        void Back()
        {
            var top = mainPage.Navigation.ModalStack.LastOrDefault();
            if (top != null)
            {
                if (!top.SendBackButtonPressed())
                    mainPage.Navigation.PopModalAsync();
            }
            else if (!mainPage.SendBackButtonPressed())
            {
                // On a phone an unhandled back on the main page closes the app and sends it Sleep;
                // here the app keeps running and gets no Sleep.
                output.WriteLine("APP closed");
            }
        }

        /// <summary>The named view on the shown page.</summary>
        public T Find<T>(string name) where T : Element
        {
            return Views(ShownPage).OfType<T>().FirstOrDefault(v => v.StyleId == name)
                ?? throw new ArgumentException("no " + typeof(T).Name + " named " + name + " on " + Title(ShownPage));
        }

        static IEnumerable<Element> Views(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var view in Views(child))
                    yield return view;
        }

        static IList Items(ListView list) => list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>Prints the shown page's title and its named views with their text or value.</summary>
        void Show()
        {
            output.WriteLine("PAGE " + Title(ShownPage));
            foreach (var view in Views(ShownPage).OfType<VisualElement>().Where(v => !string.IsNullOrEmpty(v.StyleId)))
            {
                var value = Value(view);
                if (value != null)
                    output.WriteLine("  " + view.StyleId + ": " + value + (view.IsVisible ? "" : " (hidden)"));
                if (view is ListView list)
                    for (var row = 0; row < Items(list).Count; row++)
                        output.WriteLine("    [" + row + "] " + string.Join(" | ", Views(((ViewCell)list.TemplatedItems[row]).View).OfType<Label>().Select(l => l.Text)));
            }
            var toolbar = shown.SelectMany(page => page.ToolbarItems).Select(item => item.Text).ToList();
            if (toolbar.Count > 0)
                output.WriteLine("  toolbar: " + string.Join(", ", toolbar));
        }

        static string Value(VisualElement view)
        {
            switch (view)
            {
                case InputView input: return input.Text ?? "";
                case Label label: return label.Text ?? "";
                case Button button: return button.Text ?? "(button)";
                case Picker picker: return picker.SelectedItem?.ToString() ?? "";
                case DatePicker datePicker: return datePicker.Date.ToString("yyyy-MM-dd");
                case Switch toggle: return toggle.IsToggled ? "on" : "off";
                case ProgressBar bar: return bar.Progress.ToString(CultureInfo.InvariantCulture);
                case ActivityIndicator indicator: return indicator.IsRunning ? "running" : "stopped";
                case Image image: return image.Source is FileImageSource file ? file.File : "(image)";
                case ListView list: return Items(list).Count + " items";
                case Layout<View> layout when layout.Children.Count > 0: return layout.Children.Count + " items";
                default: return null;
            }
        }
    }
}
