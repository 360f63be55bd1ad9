// Stand-in for the phone's Xamarin.Forms platform: it starts the app, shows its pages as text and passes on a person's taps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using KitRadio = Plugin.InputKit.Shared.Controls.RadioButton;

namespace PhoneStandIn
{
    public static class Phone
    {
        internal static UiLoop Loop;
        internal static readonly PhoneTicker Ticker = new PhoneTicker();
        static readonly object subscriber = new object();
        static readonly List<(long Due, long Every, Func<bool> Tick)> timers = new List<(long, long, Func<bool>)>();
        static readonly List<AlertArguments> alerts = new List<AlertArguments>(); // alerts waiting for yes or no
        static long now; // timer time in ms: it moves only in Wait
        static Page shownTop, shownLeaf;
        static bool printed; // the shown page was printed since it came
        static Tee tee;
        static System.IO.TextWriter output;
        static Exception crash;

        /// <summary>What the last command printed: alerts, links opened, the pages passed and the page now shown.</summary>
        public static string Screen { get; private set; } = "";

        /// <summary>The page shown: the top modal page, else the top of the navigation.</summary>
        public static Page Page => Top();

        /// <summary>Starts the app anew, as the phone does: new App(true), then its MainPage.</summary>
        public static void Start()
        {
            if (Console.Out != output) // a test host may set its own between tests
            {
                Console.SetOut(tee = new Tee(Console.Out));
                output = Console.Out;
            }
            if (Loop == null)
            {
                // The app's Task.Delay ends on a pool thread: keep threads free for it while this one waits (test runners hold some).
                ThreadPool.GetMinThreads(out int workers, out int ports);
                ThreadPool.SetMinThreads(Math.Max(workers, 16), ports);
                Device.PlatformServices = new PlatformServices();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                Xamarin.Forms.Internals.Ticker.SetDefault(Ticker);
                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, "Xamarin.SendAlert", (page, alert) => OnAlert(alert)); // Page.AlertSignalName
            }
            Loop = new UiLoop();
            lock (timers) timers.Clear();
            alerts.Clear();
            shownTop = shownLeaf = null;
            crash = null;
            now = 0;
            Do(() => new NewTeacher.App(true).SendStart());
        }

        public static void Type(string name, string text)
        {
            var input = Find<InputView>(name);
            Do(() => { input.Text = text; (input as Entry)?.SendCompleted(); });
        }

        public static void Tap(string name)
        {
            var e = Find<View>(name);
            var taps = e.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (e is Button b) Do(b.SendClicked);
            else if (e is ImageButton ib) Do(ib.SendClicked);
            else if (taps.Count > 0) Do(() => taps.ForEach(t => t.SendTapped(e)));
            else if (e is CheckBox || e is Xamarin.Forms.RadioButton || e is KitRadio) Check(name);
            else throw new ArgumentException($"{name} takes no tap");
        }

        public static void Pick(string name, int index)
        {
            var picker = Find<Picker>(name);
            if (index < 0 || index >= picker.Items.Count) throw new ArgumentException($"{name} has no item {index}");
            Do(() => picker.SelectedIndex = index);
        }

        public static void Select(string name, int index)
        {
            var list = Find<View>(name);
            if (list is ListView lv)
            {
                var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                if (index < 0 || index >= cells.Count) throw new ArgumentException($"{name} has no item {index}");
                Do(() => ((IListViewController)lv).NotifyRowTapped(index, cells[index]));
            }
            else if (list is ItemsView iv)
            {
                var items = (iv.ItemsSource ?? new object[0]).Cast<object>().ToList();
                if (index < 0 || index >= items.Count) throw new ArgumentException($"{name} has no item {index}");
                if (iv is SelectableItemsView sv) Do(() => sv.SelectedItem = items[index]);
                else if (iv is CarouselView cv) Do(() => cv.Position = index);
            }
            else throw new ArgumentException($"{name} is no list");
        }

        public static void Check(string name)
        {
            var e = Find<View>(name);
            if (e is CheckBox c) Do(() => c.IsChecked = !c.IsChecked);
            else if (e is Xamarin.Forms.RadioButton r) Do(() => r.IsChecked = true);
            else if (e is KitRadio k) Do(() => k.IsChecked = true);
            else throw new ArgumentException($"{name} is no check box or radio button");
        }

        public static void Tab(int index)
        {
            NoAlert();
            if (!(Top() is TabbedPage tabs)) throw new InvalidOperationException("the page has no tabs");
            if (index < 0 || index >= tabs.Children.Count) throw new ArgumentException($"there is no tab {index}");
            if (!tabs.Children[index].IsEnabled) throw new InvalidOperationException($"tab {index} is off");
            Do(() => tabs.CurrentPage = tabs.Children[index]);
        }

        /// <summary>The phone's back button: pops the top modal page, else the navigation.</summary>
        public static void Back()
        {
            NoAlert();
            Do(() =>
            {
                var main = Application.Current?.MainPage;
                var modals = main?.Navigation.ModalStack;
                if (main == null) return;
                if (modals.Count > 0) { if (!modals[modals.Count - 1].SendBackButtonPressed()) main.Navigation.PopModalAsync(); }
                else if (!main.SendBackButtonPressed()) Console.WriteLine("back: nothing to go back to (the app would close)");
            });
        }

        /// <summary>Answers the open alert of two buttons: yes is its accept button, no its cancel button.</summary>
        public static void Answer(bool yes)
        {
            if (alerts.Count == 0) throw new InvalidOperationException("no alert is open");
            var alert = alerts[0];
            alerts.RemoveAt(0);
            Do(() => alert.SetResult(yes));
        }

        /// <summary>Lets that much time pass for Device.StartTimer timers.</summary>
        public static void Wait(double seconds) => Do(() => { }, seconds);

        public static void Show() => Do(() => { });

        /// <summary>Runs one command line: type, tap, pick, select, check, tab, back, yes, no, wait, show.</summary>
        public static void Run(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => i < words.Length ? words[i] : throw new ArgumentException($"{words[0]}: a word is missing");
            if (words.Length == 0) return;
            switch (words[0])
            {
                case "type": Type(Arg(1), words.Length > 2 ? words[2] : ""); break;
                case "tap": Tap(Arg(1)); break;
                case "pick": Pick(Arg(1), int.Parse(Arg(2))); break;
                case "select": Select(Arg(1), int.Parse(Arg(2))); break;
                case "check": Check(Arg(1)); break;
                case "tab": Tab(int.Parse(Arg(1))); break;
                case "back": Back(); break;
                case "yes": Answer(true); break;
                case "no": Answer(false); break;
                case "wait": Wait(double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": Show(); break;
                default: throw new ArgumentException($"unknown command {words[0]}: type, tap, pick, select, check, tab, back, yes, no, wait, show, quit");
            }
        }

        internal static void AddTimer(TimeSpan interval, Func<bool> tick)
        {
            long every = Math.Max(1, (long)interval.TotalMilliseconds);
            lock (timers) timers.Add((now + every, every, tick));
        }

        static void OnAlert(AlertArguments alert)
        {
            if (alert.Accept == null)
            {
                Console.WriteLine($"alert: {alert.Title}: {alert.Message} [{alert.Cancel}]");
                // A one-button alert is closed here at once with false, so the awaiting code goes
                // on without a tap. On a phone, the DisplayAlert task completes only when the user
                // taps the button.
                Loop.Post(() => alert.SetResult(false));
            }
            else
            {
                Console.WriteLine($"alert: {alert.Title}: {alert.Message} [{alert.Accept} / {alert.Cancel}]");
                alerts.Add(alert);
            }
        }

        // Runs an action on the UI loop, then the loop until the app is idle (and timers for that many seconds), then prints the page.
        static void Do(Action action, double seconds = 0)
        {
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Loop);
            try
            {
                Guard(action);
                RunUntilIdle(250);
                long end = now + (long)(seconds * 1000);
                while (true)
                {
                    (long Due, long Every, Func<bool> Tick) next;
                    lock (timers)
                    {
                        next = timers.Where(t => t.Due <= end).OrderBy(t => t.Due).FirstOrDefault();
                        if (next.Tick == null) break;
                        timers.Remove(next);
                    }
                    now = next.Due;
                    if (Guard(next.Tick)) lock (timers) timers.Add((now + next.Every, next.Every, next.Tick));
                    RunUntilIdle(0);
                }
                now = end;
                if (seconds > 0) RunUntilIdle(250);
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
            Console.Write(Print(Top()));
            printed = true;
            Screen = tee.Log.ToString();
            tee.Log.Clear();
            if (crash != null)
            {
                var e = crash;
                crash = null;
                throw new InvalidOperationException($"the app crashed: {e.GetType().Name}: {e.Message}", e);
            }
        }

        // Idle: nothing queued, no animation running, no page change, no async event handler still running (unless it
        // waits on an alert; at most 10 s, 1 s between timer ticks), for quietMs (a Task.Delay of the app's ends in that
        // time), and no work waiting for a pool thread.
        static void RunUntilIdle(int quietMs)
        {
            var quiet = Stopwatch.StartNew();
            while (true)
            {
                Hook(Application.Current?.MainPage);
                var work = Loop.Take(0);
                if (work == null && ShowPage()) { quiet.Restart(); continue; }
                if (work == null && Ticker.On) work = Ticker.Step;
                if (work == null)
                {
                    bool busy = Loop.AsyncVoids > 0 && alerts.Count == 0;
                    long left = (busy ? (quietMs > 0 ? 10000 : 1000) : quietMs) - quiet.ElapsedMilliseconds;
                    if (left <= 0 && ThreadPool.PendingWorkItemCount == 0) return;
                    work = Loop.Take((int)Math.Max(left, 10));
                    if (work == null) continue;
                }
                Guard(work);
                quiet.Restart();
            }
        }

        static bool Guard(Func<bool> f)
        {
            try { return f(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                crash = crash ?? e;
                Console.WriteLine($"crash: {e.GetType().Name}: {e.Message}");
                return false;
            }
        }

        static void Guard(Action a) => Guard(() => { a(); return true; });

        static Page Top()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            var modals = main.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
            return page;
        }

        // The phone's NavigationPage renderer: a push or pop ends a moment later, when its animation would.
        static void Hook(Page page)
        {
            if (!(page is INavigationPageController nav)) return;
            nav.PushRequested -= Later; nav.PushRequested += Later;
            nav.PopRequested -= Later; nav.PopRequested += Later;
            nav.PopToRootRequested -= Later; nav.PopToRootRequested += Later;
        }

        static void Later(object sender, NavigationRequestedEventArgs args)
        {
            var done = new TaskCompletionSource<bool>();
            Loop.Post(() => done.SetResult(true));
            args.Task = done.Task;
        }

        static Page Leaf(Page top) => top is TabbedPage tabs && tabs.CurrentPage != null ? tabs.CurrentPage : top;

        // A page that comes is marked platform-enabled (so its alerts show) and gets Appearing; a page that goes
        // without having been printed is printed as it was when it went.
        static bool ShowPage()
        {
            var top = Top();
            var leaf = top == null ? null : Leaf(top);
            if (top == shownTop && leaf == shownLeaf) return false;
            if (shownTop != null && !printed) Console.Write(Print(shownTop));
            var (oldTop, oldLeaf) = (shownTop, shownLeaf);
            (shownTop, shownLeaf, printed) = (top, leaf, false);
            for (Element e = leaf; e != null; e = e.Parent)
                if (e is Page p) { p.IsPlatformEnabled = true; Hook(p); }
            Guard(() =>
            {
                if (top != oldTop) { oldTop?.SendDisappearing(); top?.SendAppearing(); }
                else { oldLeaf?.SendDisappearing(); leaf?.SendAppearing(); }
            });
            return true;
        }

        static void NoAlert()
        {
            if (alerts.Count > 0) throw new InvalidOperationException($"an alert is open ({alerts[0].Title}): answer yes or no");
        }

        static T Find<T>(string name) where T : Element
        {
            NoAlert();
            var top = Top() ?? throw new InvalidOperationException("no page is shown");
            var names = Names(top);
            var e = Shown(Leaf(top), names).FirstOrDefault(s => s.Name == name).Element
                ?? throw new ArgumentException($"the page shows no {name}");
            if (!(e is T found)) throw new ArgumentException($"{name} is a {e.GetType().Name}");
            if (found is VisualElement v && !v.IsEnabled) throw new InvalidOperationException($"{name} is off");
            return found;
        }

        // An element's name: the field of the page (or of a page that holds it) that holds the element.
        static Dictionary<Element, string> Names(Page top)
        {
            var names = new Dictionary<Element, string>();
            for (Element p = Leaf(top); p != null; p = p.Parent)
                for (var t = p.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(p) is Element e && !names.ContainsKey(e))
                            names[e] = f.Name;
            return names;
        }

        // An unnamed button is named by its Clicked handler.
        static string Handler(Element e) => e is Button || e is ImageButton
            ? (e.GetType().GetField("Clicked", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(e) as Delegate)?.Method.Name : null;

        static bool IsLeaf(Element e) => e is Label || e is InputView || e is Button || e is ImageButton || e is Picker
            || e is ListView || e is ItemsView || e is Xamarin.Forms.RadioButton || e is KitRadio || e is CheckBox || e is WebView;

        // The visible elements worth showing, in order.
        static IEnumerable<(Element Element, string Name)> Shown(Element e, Dictionary<Element, string> names)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            if (IsLeaf(e) || e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                yield return (e, names.TryGetValue(e, out var name) ? name : Handler(e));
            if (IsLeaf(e)) yield break;
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                foreach (var s in Shown(child, names))
                    yield return s;
        }

        static string Print(Page top)
        {
            if (top == null) return "(no page)\n";
            var sb = new StringBuilder($"== {top.GetType().Name}{(string.IsNullOrWhiteSpace(top.Title) ? "" : ": " + top.Title.Trim())} ==\n");
            if (top is TabbedPage tabs)
                sb.Append("tabs: ").AppendJoin(" | ", tabs.Children.Select((c, i) => $"{i} {c.Title}" + (c.IsEnabled ? "" : " [off]") + (c == tabs.CurrentPage ? " *" : ""))).Append('\n');
            foreach (var (e, name) in Shown(Leaf(top), Names(top)))
                sb.Append(Describe(e, name)).Append('\n');
            foreach (var a in alerts)
                sb.Append($"alert open: {a.Title}: {a.Message} [{a.Accept} / {a.Cancel}] (yes or no)\n");
            return sb.ToString();
        }

        static string Describe(Element e, string name)
        {
            string n = name == null ? "" : " " + name;
            string off = e is VisualElement v && !v.IsEnabled ? " [off]" : "";
            switch (e)
            {
                case Label l: return $"label{n}: {Text(l)}{off}";
                case InputView i:
                    string hint = string.IsNullOrEmpty(i.Text) && !string.IsNullOrEmpty(i.Placeholder) ? $" ({i.Placeholder})" : "";
                    return $"{(e is Editor ? "editor" : "entry")}{n}: \"{i.Text}\"{hint}{(e is Entry en ? Colour(en.TextColor) : "")}{off}";
                case Button b: return $"button{n}: {b.Text}{off}";
                case ImageButton _: return $"imagebutton{n}{off}";
                case Picker p:
                    string chosen = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? $"{p.SelectedIndex} {p.Items[p.SelectedIndex]}" : "none";
                    return $"picker{n}: " + string.Join(" | ", p.Items.Select((t, i) => $"{i} {t}")) + $" (chosen: {chosen}){off}";
                case ListView lv:
                    var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    return $"list{n}:{off}" + string.Concat(Enumerable.Range(0, cells.Count).Select(i => $"\n  {i}: {Line(CellTexts(cells[i]))}".TrimEnd()));
                case ItemsView iv:
                    var items = (iv.ItemsSource ?? new object[0]).Cast<object>().ToList();
                    return $"list{n}:{off}" + string.Concat(items.Select((item, i) => $"\n  {i}: {Line(Texts(ItemView(iv, item)))}".TrimEnd()));
                case Xamarin.Forms.RadioButton r: return $"radio{n}: ({(r.IsChecked ? "x" : " ")}) {r.ContentAsString()}{Colour(r.TextColor)}{off}";
                case KitRadio k: return $"radio{n}: ({(k.IsChecked ? "x" : " ")}) {k.Text}{Colour(k.TextColor)}{off}";
                case CheckBox c: return $"check{n}: [{(c.IsChecked ? "x" : " ")}]{off}";
                case WebView w: return $"web{n}: {(w.Source is UrlWebViewSource u ? u.Url : w.Source is HtmlWebViewSource ? "(html)" : "")}{off}";
                default: return $"tap{n}: {e.GetType().Name}{off}";
            }
        }

        // A text colour the app set, other than the default or black: red and green by name, else the hex.
        static string Colour(Color c) => c.IsDefault || c == Color.Black ? ""
            : c == Color.Red ? " {red}" : c == Color.Green ? " {green}" : $" {{{c.ToHex()}}}";

        static string Text(Label l) => (l.Text ?? l.FormattedText?.ToString() ?? "").Replace("\r", "").Replace('\n', ' ');

        static string Line(IEnumerable<string> texts) => string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t)));

        static IEnumerable<string> CellTexts(Cell cell)
        {
            if (cell is TextCell tc) return new[] { tc.Text, tc.Detail };
            return cell is ViewCell vc && vc.View != null ? Texts(vc.View) : Enumerable.Empty<string>();
        }

        static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            if (e is Label l) yield return Text(l);
            else if (e is Button b) yield return b.Text;
            else if (e is InputView i) yield return i.Text;
            else
                foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                    foreach (var t in Texts(child))
                        yield return t;
        }

        // The view a CollectionView or CarouselView shows for an item: its template, bound to the item.
        static Element ItemView(ItemsView iv, object item)
        {
            var template = iv.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, iv) : iv.ItemTemplate;
            if (template == null) return new Label { Text = item?.ToString() };
            var view = (Element)template.CreateContent();
            view.Parent = iv;
            view.BindingContext = item;
            return view;
        }
    }
}
