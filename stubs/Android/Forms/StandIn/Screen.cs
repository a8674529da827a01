// Stands in for the phone's screen and touch panel under the Xamarin.Forms Android platform: it
// shows the app's pages (their lifecycle and renderers), prints the page on screen, the popup over
// it and each open alert or prompt, and carries out touches and phone events, one command a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Telephony;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;
using Application = Xamarin.Forms.Application;

namespace Android.StandIn
{
    public static class Screen
    {
        public const string Help =
@"Commands, one a line:
  tap <text>                         touch a text, button or toolbar item on screen
  enter <number|placeholder> <text>  type into entry <number> as printed (or the one with the placeholder)
  reply <button>                     press a button of the open alert or prompt
  prompt <text>                      type into the open prompt and press its accept button
  tab <title>                        pick a tab
  back                               the phone's back button
  outside                            touch outside the open popup
  upload                             touch the file input of the page in the web view
  pick [<file> ...]                  pick files in the phone's chooser (none: cancel it)
  sms <slot> <number> <text>         an SMS arrives on the SIM in the slot
  call <slot> ringing|offhook|idle [<number>]
  signal <slot> <0-4>                the signal level of the SIM in the slot
  network on|off
  kill                               the system stops the app's running services (as battery saving does)
  jobs                               the waiting scheduled jobs and periodic work run now (as after 15 minutes)
  screen                             print the screen again
  help
  quit";

        private static readonly object _subscriber = new object();
        private static readonly object _printLock = new object();
        private static readonly List<object> _dialogs = new List<object>();
        private static List<Page> _shown = new List<Page>();
        private static Activity _activity;
        private static Application _application;
        private static string _printed;

        /// <summary>
        /// Where the screen is printed.
        /// </summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// The innermost page on screen (under any popup), e.g. a tab's page.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Page page = null;
                Phone.RunOnMainThread(() => page = Chain().LastOrDefault());
                return page;
            }
        }

        #region [the platform's side]

        /// <summary>
        /// Page.DisplayAlert and DisplayPromptAsync send their arguments here.
        /// </summary>
        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(_subscriber, Page.AlertSignalName, (page, arguments) => Open(arguments));
            MessagingCenter.Subscribe<Page, PromptArguments>(_subscriber, Page.PromptSignalName, (page, arguments) => Open(arguments));
        }

        /// <summary>
        /// The activity shows the application; what an earlier activity showed, its popups too, is
        /// gone.
        /// </summary>
        internal static void Show(Activity activity, Application application)
        {
            lock (_dialogs)
            {
                _dialogs.Clear();
            }
            while (TopPopup != null)
            {
                PopupNavigation.Instance.PopAsync();
            }
            _shown = new List<Page>();
            _activity = activity;
            _application = application;
        }

        private static void Open(object dialog)
        {
            lock (_dialogs)
            {
                _dialogs.Add(dialog);
            }
        }

        private static object TopDialog
        {
            get
            {
                lock (_dialogs)
                {
                    return _dialogs.LastOrDefault();
                }
            }
        }

        private static void Close(object dialog)
        {
            lock (_dialogs)
            {
                _dialogs.Remove(dialog);
            }
        }

        private static PopupPage TopPopup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>
        /// The pages on screen, outermost first: the top modal page (or the main page) and the
        /// current page of each container in it.
        /// </summary>
        private static List<Page> Chain()
        {
            var pages = new List<Page>();
            if (_application?.MainPage == null)
            {
                return pages;
            }
            var modals = _application.NavigationProxy.ModalStack;
            for (Page page = modals.Count > 0 ? modals[modals.Count - 1] : _application.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// On the main thread: creates the renderers of what is on screen, then tells the pages
        /// that came or went; again while that changes what is on screen.
        /// </summary>
        private static void Update()
        {
            for (int round = 0; round < 5; round++)
            {
                var chain = Chain();
                if (chain.Count > 0)
                {
                    CreateRenderers(chain[0]);
                }
                if (TopPopup != null)
                {
                    CreateRenderers(TopPopup);
                }
                if (chain.SequenceEqual(_shown))
                {
                    return;
                }
                var shown = _shown;
                _shown = chain;
                foreach (var page in shown.Where(p => !chain.Contains(p)).Reverse())
                {
                    page.SendDisappearing();
                }
                foreach (var page in chain.Where(p => !shown.Contains(p)))
                {
                    page.SendAppearing();
                }
            }
        }

        /// <summary>
        /// A navigation page has its current page on screen; a tabbed page has all its tabs ready.
        /// </summary>
        private static void CreateRenderers(Element element)
        {
            if (element is Page page)
            {
                page.IsPlatformEnabled = true;
            }
            if (element is VisualElement visual)
            {
                Xamarin.Forms.Platform.Android.Platform.CreateRenderer(visual, _activity);
            }
            IEnumerable<Element> children = element is NavigationPage navigationPage ? new Element[] { navigationPage.CurrentPage }
                : element is ListView listView ? ((ITemplatedItemsView<Cell>)listView).TemplatedItems.OfType<ViewCell>().Select(c => (Element)c.View)
                : element.LogicalChildren;
            foreach (var child in children.Where(c => c != null).ToList())
            {
                CreateRenderers(child);
            }
        }

        #endregion

        #region [printing]

        /// <summary>
        /// What the screen shows now.
        /// </summary>
        public static string Snapshot()
        {
            string text = null;
            Phone.RunOnMainThread(() =>
            {
                Update();
                text = Render();
            });
            return text;
        }

        /// <summary>
        /// Waits until the main thread is idle and the screen stays the same, and returns it.
        /// </summary>
        public static string Settle()
        {
            long deadline = Environment.TickCount64 + 10000;
            string last = null;
            while (true)
            {
                Phone.WaitForIdle();
                string now = Snapshot();
                if (now == last || Environment.TickCount64 > deadline)
                {
                    return now;
                }
                last = now;
            }
        }

        /// <summary>
        /// Waits until the screen shows the text, and returns it.
        /// </summary>
        public static string WaitFor(string text, int timeoutMillis = 15000)
        {
            long deadline = Environment.TickCount64 + timeoutMillis;
            while (true)
            {
                Phone.WaitForIdle();
                string now = Snapshot();
                if (now.Contains(text))
                {
                    return now;
                }
                if (Environment.TickCount64 > deadline)
                {
                    throw new TimeoutException($"\"{text}\" did not show. The screen:\n{now}");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Prints the settled screen.
        /// </summary>
        public static void Print()
        {
            lock (_printLock)
            {
                _printed = Settle();
                Output.Write(_printed);
            }
        }

        /// <summary>
        /// A change that the page made by itself in a few of its lines (a status refreshed by a
        /// timer) prints only those lines, marked with ~.
        /// </summary>
        private static void PrintIfChanged(string screen, bool bySelf = false)
        {
            if (screen == _printed)
            {
                return;
            }
            var before = (_printed ?? "").Split('\n');
            var after = screen.Split('\n');
            var changed = after.Except(before).ToList();
            _printed = screen;
            if (bySelf && before[0] == after[0] && before.Length == after.Length && changed.Count <= 3)
            {
                changed.ForEach(l => Output.WriteLine("~ " + l));
                return;
            }
            Output.Write(screen);
        }

        private static string Render()
        {
            var chain = Chain();
            if (chain.Count == 0)
            {
                return "(the app shows nothing)\n\n";
            }
            var text = new StringBuilder();
            var page = chain[chain.Count - 1];
            string title = chain.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            text.AppendLine($"=== {(title == null ? page.GetType().Name : $"{title} ({page.GetType().Name})")} ===");
            if (page.ToolbarItems.Count > 0)
            {
                text.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(i => $"[{i.Text}]")));
            }
            var lines = new List<string>();
            new Sight().Add(page, lines);
            lines.ForEach(l => text.AppendLine(l));
            var tabbedPage = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabbedPage != null)
            {
                text.AppendLine("tabs: " + string.Join(" | ", tabbedPage.Children.Select(c => c == tabbedPage.CurrentPage ? $"*{c.Title}*" : c.Title)));
            }
            if (TopPopup != null)
            {
                text.AppendLine($"--- popup ({TopPopup.GetType().Name}) ---");
                lines.Clear();
                new Sight().Add(TopPopup, lines);
                lines.ForEach(l => text.AppendLine(l));
            }
            switch (TopDialog)
            {
                case AlertArguments alert:
                    text.AppendLine($"--- alert: {alert.Title} ---");
                    text.AppendLine(Flat(alert.Message));
                    text.AppendLine(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
                    break;
                case PromptArguments prompt:
                    text.AppendLine($"--- prompt: {prompt.Title} ---");
                    text.AppendLine(Flat(prompt.Message));
                    text.AppendLine($"({prompt.Placeholder}): {prompt.InitialValue}");
                    text.AppendLine($"[{prompt.Accept}] [{prompt.Cancel}]");
                    break;
            }
            return text.AppendLine().ToString();
        }

        private static string Flat(string text) => (text ?? "").Replace("\r\n", "\n").Trim();

        /// <summary>
        /// What a look at a page or popup finds: its visible lines, the texts a finger can touch and
        /// the entries, in the order they are on screen.
        /// </summary>
        private sealed class Sight
        {
            public readonly List<(string Text, object Element, Span Span)> Targets = new List<(string, object, Span)>();
            public readonly List<InputView> Entries = new List<InputView>();

            public void Add(Element element, List<string> lines)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                {
                    return;
                }
                switch (element)
                {
                    case Label label:
                        string text = label.FormattedText == null ? label.Text ?? "" : string.Concat(label.FormattedText.Spans.Select(s => s.GestureRecognizers.Count > 0 ? $"[{s.Text}]" : s.Text));
                        if (text.Length > 0)
                        {
                            lines.Add(IsTappable(label) ? $"[{Flat(text)}]" : Flat(text));
                            Targets.Add((Flat(text.Replace("[", "").Replace("]", "")), label, null));
                            foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.Count > 0) ?? Enumerable.Empty<Span>())
                            {
                                Targets.Add((span.Text, label, span));
                            }
                        }
                        return;
                    case Button button:
                        lines.Add($"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"));
                        Targets.Add((button.Text, button, null));
                        return;
                    case InputView input:
                        Entries.Add(input);
                        lines.Add($"entry {Entries.Count}{(string.IsNullOrEmpty(input.Placeholder) ? "" : $" ({input.Placeholder})")}: {input.Text}");
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                        {
                            lines.Add("(busy)");
                        }
                        return;
                    case WebView webView:
                        var native = WebViewOf(webView);
                        string state = native?.Url == null ? "(no page)" : native.Error != null ? $"(failed: {native.Error})" : native.Title == null ? "(loading)" : $"\"{native.Title}\"";
                        lines.Add($"web page: {native?.Url} {state}");
                        if (native?.ChosenFiles.Count > 0)
                        {
                            lines.Add("files chosen: " + string.Join(", ", native.ChosenFiles));
                        }
                        return;
                    case ListView listView:
                        foreach (var cell in ((ITemplatedItemsView<Cell>)listView).TemplatedItems)
                        {
                            if (cell is ViewCell viewCell)
                            {
                                Add(viewCell.View, lines);
                            }
                            else if (cell is TextCell textCell)
                            {
                                lines.Add(textCell.Text);
                            }
                        }
                        return;
                    case Grid grid:
                        // The cells of a row print on one line when each is one line.
                        foreach (var row in grid.Children.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                        {
                            var cells = row.OrderBy(Grid.GetColumn).Select(c =>
                            {
                                var cellLines = new List<string>();
                                Add(c, cellLines);
                                return cellLines;
                            }).ToList();
                            if (cells.All(c => c.Count <= 1))
                            {
                                string joined = string.Join("  ", cells.SelectMany(c => c));
                                if (joined.Length > 0)
                                {
                                    lines.Add(joined);
                                }
                            }
                            else
                            {
                                lines.AddRange(cells.SelectMany(c => c));
                            }
                        }
                        return;
                }
                foreach (var child in element.LogicalChildren)
                {
                    Add(child, lines);
                }
            }

            private static bool IsTappable(Element element)
            {
                for (; element != null && !(element is Page); element = element.Parent)
                {
                    if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private static AWebView WebViewOf(WebView webView) => (Xamarin.Forms.Platform.Android.Platform.GetRenderer(webView) as ViewRenderer<WebView, AWebView>)?.Control;

        #endregion

        #region [commands]

        /// <summary>
        /// Reads commands until quit or the end of the input; the screen is printed at the start,
        /// after each command once it settles, and whenever it changes by itself.
        /// </summary>
        public static void RunCommands(TextReader input)
        {
            Output.WriteLine("Type help for the commands.");
            Print();
            bool running = true;
            var watcher = new Thread(() =>
            {
                string previous = null;
                while (Volatile.Read(ref running))
                {
                    Thread.Sleep(300);
                    lock (_printLock)
                    {
                        if (!Volatile.Read(ref running))
                        {
                            return;
                        }
                        string now = Snapshot();
                        // Printed once it has stayed the same for a look.
                        if (now == previous)
                        {
                            PrintIfChanged(now, true);
                        }
                        previous = now;
                    }
                }
            }) { IsBackground = true, Name = "screen" };
            watcher.Start();

            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                lock (_printLock)
                {
                    Output.WriteLine("> " + Execute(line));
                    if (line.Trim() == "screen")
                    {
                        _printed = null;
                    }
                    PrintIfChanged(Settle());
                }
            }
            Volatile.Write(ref running, false);
            lock (_printLock)
            {
                PrintIfChanged(Settle());
            }
        }

        /// <summary>
        /// Carries out one command and tells what happened.
        /// </summary>
        public static string Execute(string command)
        {
            var words = command.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            string rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (verb)
                {
                    case "tap": return OnMain(() => Tap(rest));
                    case "enter": return OnMain(() => Enter(rest));
                    case "reply": return OnMain(() => Reply(rest));
                    case "prompt": return OnMain(() => Prompt(rest));
                    case "tab": return OnMain(() => Tab(rest));
                    case "back": return OnMain(Back);
                    case "outside": return OnMain(Outside);
                    case "upload": return OnMain(Upload);
                    case "pick": return Pick(rest);
                    case "sms": return Sms(rest);
                    case "call": return Call(rest);
                    case "signal": return Signal(rest);
                    case "network":
                        Phone.NetworkOn = rest == "on" ? true : rest == "off" ? false : throw new ArgumentException("network on|off");
                        return "network " + rest;
                    case "kill":
                        Phone.StopServices();
                        return "the system stopped the app's services";
                    case "jobs": return Jobs();
                    case "screen": return "the screen:";
                    case "help": return Help;
                    default: return $"unknown command \"{verb}\"; type help";
                }
            }
            catch (Exception e)
            {
                return "error: " + e.Message;
            }
        }

        private static string OnMain(Func<string> command)
        {
            string result = null;
            Phone.RunOnMainThread(() =>
            {
                Update();
                result = command();
            });
            return result;
        }

        private static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// What a finger can reach: the top popup, else the page on screen with its toolbar.
        /// </summary>
        private static Sight Look()
        {
            var sight = new Sight();
            var page = (Page)TopPopup ?? Chain().LastOrDefault();
            if (page == null)
            {
                return sight;
            }
            if (TopPopup == null)
            {
                foreach (var item in page.ToolbarItems)
                {
                    sight.Targets.Add((item.Text, item, null));
                }
            }
            sight.Add(page, new List<string>());
            return sight;
        }

        private static string DialogOpen() => TopDialog == null ? null : "an alert or prompt is open: reply to it first";

        /// <summary>
        /// The touch goes to the nearest element, from the text outwards, that reacts to a tap.
        /// </summary>
        private static string Tap(string text)
        {
            if (DialogOpen() is string open)
            {
                return open;
            }
            var targets = Look().Targets;
            var target = targets.FirstOrDefault(t => Same(t.Text, text));
            if (target.Element == null)
            {
                target = targets.FirstOrDefault(t => t.Text != null && t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            if (target.Element == null)
            {
                return $"no \"{text}\" on screen";
            }
            if (target.Element is ToolbarItem item)
            {
                ((IMenuItemController)item).Activate();
                return $"tapped [{item.Text}]";
            }
            if (target.Span != null)
            {
                target.Span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(g => g.SendTapped((View)target.Element));
                return $"tapped \"{target.Text}\"";
            }
            for (var element = (Element)target.Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is Button button)
                {
                    if (!button.IsEnabled)
                    {
                        return $"[{button.Text}] is disabled";
                    }
                    ((IButtonController)button).SendClicked();
                    return $"tapped [{button.Text}]";
                }
                var recognizer = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (recognizer != null)
                {
                    recognizer.SendTapped((View)element);
                    return $"tapped \"{target.Text}\"";
                }
            }
            return $"\"{target.Text}\" does not react to a tap";
        }

        private static string Enter(string rest)
        {
            if (DialogOpen() is string open)
            {
                return open;
            }
            var entries = Look().Entries;
            var words = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            InputView entry = null;
            string text = rest;
            if (words.Length > 0 && int.TryParse(words[0], out int number) && number >= 1 && number <= entries.Count)
            {
                entry = entries[number - 1];
                text = words.Length > 1 ? words[1] : "";
            }
            else
            {
                entry = entries.FirstOrDefault(e => !string.IsNullOrEmpty(e.Placeholder) && rest.StartsWith(e.Placeholder + " ", StringComparison.OrdinalIgnoreCase));
                if (entry != null)
                {
                    text = rest.Substring(entry.Placeholder.Length + 1);
                }
                else if (entries.Count == 1)
                {
                    entry = entries[0];
                }
            }
            if (entry == null)
            {
                return entries.Count == 0 ? "no entry on screen" : $"which entry? give its number (1-{entries.Count})";
            }
            // The keyboard stops at the entry's length.
            if (entry.MaxLength >= 0 && text.Length > entry.MaxLength)
            {
                text = text.Substring(0, entry.MaxLength);
            }
            // The text arrives whole and both Completed events fire at once. On a phone, an
            // entry's fires on the keyboard's done key and an editor's when it loses focus.
            entry.Text = text;
            (entry as IEntryController)?.SendCompleted();
            (entry as IEditorController)?.SendCompleted();
            return $"entered \"{text}\"";
        }

        private static string Reply(string button)
        {
            switch (TopDialog)
            {
                case AlertArguments alert when Same(button, alert.Accept) || Same(button, alert.Cancel):
                    Close(alert);
                    alert.SetResult(Same(button, alert.Accept));
                    return $"pressed [{button}]";
                case PromptArguments prompt when Same(button, prompt.Accept) || Same(button, prompt.Cancel):
                    Close(prompt);
                    prompt.SetResult(Same(button, prompt.Accept) ? prompt.InitialValue ?? "" : null);
                    return $"pressed [{button}]";
                case null:
                    return "no alert or prompt is open";
                default:
                    return $"no button \"{button}\" on the alert";
            }
        }

        private static string Prompt(string text)
        {
            if (!(TopDialog is PromptArguments prompt))
            {
                return "no prompt is open";
            }
            if (prompt.MaxLength >= 0 && text.Length > prompt.MaxLength)
            {
                text = text.Substring(0, prompt.MaxLength);
            }
            Close(prompt);
            prompt.SetResult(text);
            return $"entered \"{text}\" and pressed [{prompt.Accept}]";
        }

        private static string Tab(string title)
        {
            if (DialogOpen() is string open)
            {
                return open;
            }
            var tabbedPage = Chain().OfType<TabbedPage>().LastOrDefault();
            var tab = tabbedPage?.Children.FirstOrDefault(c => Same(c.Title, title));
            if (tab == null)
            {
                return $"no tab \"{title}\" on screen";
            }
            tabbedPage.CurrentPage = tab;
            return $"picked the {tab.Title} tab";
        }

        /// <summary>
        /// Back closes the open alert, then the top popup, then goes back in the pages; with
        /// nowhere to go back to, the app would go to the background.
        /// </summary>
        private static string Back()
        {
            switch (TopDialog)
            {
                case AlertArguments alert:
                    Close(alert);
                    alert.SetResult(false);
                    return "closed the alert";
                case PromptArguments prompt:
                    Close(prompt);
                    prompt.SetResult(null);
                    return "closed the prompt";
            }
            if (TopPopup != null)
            {
                PopupNavigation.Instance.PopAsync();
                return "closed the popup";
            }
            var modals = _application.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                {
                    _application.NavigationProxy.PopModalAsync();
                }
                return "back";
            }
            return _application.MainPage.SendBackButtonPressed() ? "back" : "nothing to go back to: the app would go to the background";
        }

        private static string Outside()
        {
            if (TopPopup == null)
            {
                return "no popup is open";
            }
            TopPopup.SendBackgroundClick();
            return "touched outside the popup";
        }

        private static string Upload()
        {
            if (DialogOpen() is string open)
            {
                return open;
            }
            var page = (Page)TopPopup ?? Chain().LastOrDefault();
            var webView = page?.Descendants().OfType<WebView>().Select(WebViewOf).FirstOrDefault(w => w?.Url != null);
            if (webView == null)
            {
                return "no web page on screen";
            }
            return webView.ShowFileChooser() ? "the phone's file chooser is open: pick <file> ..." : "the page's file input did nothing";
        }

        /// <summary>
        /// The chooser closes with the files (as content addresses), or cancelled with none.
        /// </summary>
        private static string Pick(string rest)
        {
            var files = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(f => Android.Net.Uri.Parse(f)).ToList();
            if (files.Count == 0)
            {
                Phone.CompleteActivityForResult(Result.Canceled, null);
                return "cancelled the chooser";
            }
            var data = new Intent();
            if (files.Count == 1)
            {
                data.Data = files[0];
            }
            else
            {
                data.ClipData = new ClipData("files", new string[0], new ClipData.Item(files[0]));
                files.Skip(1).ToList().ForEach(f => data.ClipData.AddItem(new ClipData.Item(f)));
            }
            Phone.CompleteActivityForResult(Result.Ok, data);
            return $"picked {files.Count} file(s)";
        }

        /// <summary>
        /// What waits for its interval runs now; the work runs on this thread, a background one, as
        /// the work manager's does.
        /// </summary>
        private static string Jobs()
        {
            int jobs = Phone.ScheduledJobs.Count, work = Phone.PeriodicWork.Count;
            Phone.RunScheduledJobs();
            Phone.RunPeriodicWork();
            return $"ran {jobs} job(s) and {work} periodic work";
        }

        private static string[] Arguments(string rest, int count, string usage)
        {
            var words = rest.Split((char[])null, count, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < count - 1 || !int.TryParse(words[0], out _))
            {
                throw new ArgumentException("usage: " + usage);
            }
            return words;
        }

        private static string Sms(string rest)
        {
            var words = Arguments(rest, 3, "sms <slot> <number> <text>");
            Phone.ReceiveSms(int.Parse(words[0]), words[1], words.Length > 2 ? words[2] : "");
            return $"an SMS from {words[1]} arrived on SIM {words[0]}";
        }

        private static string Call(string rest)
        {
            var words = Arguments(rest, 3, "call <slot> ringing|offhook|idle [<number>]");
            var state = Enum.TryParse(words[1], true, out CallState parsed) ? parsed : throw new ArgumentException("call <slot> ringing|offhook|idle [<number>]");
            string number = words.Length > 2 ? words[2] : "";
            Phone.SetCallState(int.Parse(words[0]), state, number);
            return $"SIM {words[0]}: call {state} {number}".TrimEnd();
        }

        private static string Signal(string rest)
        {
            var words = Arguments(rest, 2, "signal <slot> <0-4>");
            int level = words.Length > 1 && int.TryParse(words[1], out int l) && l >= 0 && l <= 4 ? l : throw new ArgumentException("usage: signal <slot> <0-4>");
            Phone.SetSignalLevel(int.Parse(words[0]), level);
            return $"SIM {words[0]}: signal level {level}";
        }

        #endregion
    }
}
