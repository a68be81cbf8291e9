// Stand-in for the Android device that runs bAccessPhone: the host's part and no more. It creates
// MainActivity, calls OnCreate and OnResume, then reads commands from standard input, one a line, and
// prints the screen after each: scan CODE, camera CODE, tap NAME, tap LIST ROW, type NAME TEXT,
// menu TITLE, back, away, answer yes|no, battery PERCENT, show, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Xamarin.Forms;
using bAccessPhone.Droid;
using bAccessPhone.Droid.BroadcastReceiver;
using bAccessPhone.Formularios;

static class Program
{
    static MainActivity activity;

    static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        StandIn.MainThread.Start();
        StandIn.MainThread.Invoke(() =>
        {
            activity = new MainActivity();
            // Only create and resume run here; Android also starts the activity between the two.
            activity.PerformCreate(new Android.OS.Bundle());
            activity.PerformResume();
        });
        PrintScreen();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            if (line == "quit") break;
            try
            {
                StandIn.MainThread.Invoke(() => Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            PrintScreen();
        }
        // Only pause and destroy run here; Android also stops the activity between them.
        StandIn.MainThread.Invoke(() => { activity.PerformPause(); activity.PerformDestroy(); });
        return 0;
    }

    static void Run(string line)
    {
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string argument = line.Contains(' ') ? line.Substring(line.IndexOf(' ') + 1) : "";
        switch (words[0])
        {
            case "scan":
                Android.App.Application.Context.SendBroadcast(new Intent(ScanReceiver.IntentAction).PutExtra("barcode_string", argument));
                break;
            case "camera":
                StandIn.Device.CameraCode = argument;
                break;
            case "tap" when words.Length > 2:
                var list = (ListView)Shown(Find(words[1]));
                var cell = (ViewCell)Row(list, list.ItemsSource.Cast<object>().ElementAt(int.Parse(words[2]) - 1));
                Tap(Shown(Toggle(cell.View) ?? throw new ArgumentException("no switch in the rows of " + words[1])));
                break;
            case "tap":
                Tap(Shown(Find(argument)));
                break;
            // Sets the text in one step, so TextChanged fires once and Completed never fires,
            // where typing on a device changes the text key by key and pressing enter fires
            // Completed.
            case "type":
                ((Entry)Find(words[1])).Text = words.Length > 2 ? words[2] : "";
                break;
            case "menu":
                var menu = (ListView)Shown(MainPage.Master.FindByName<Element>("listMenu"));
                // Selecting the item raises ItemSelected but not ItemTapped, which a touch on the
                // row also raises in Xamarin.Forms.
                menu.SelectedItem = menu.ItemsSource.Cast<MasterPageItem>().First(i => i.Title == argument);
                break;
            case "away":
                // Only pause and resume run; when the app is fully hidden on Android, the activity
                // is also stopped, restarted and started.
                activity.PerformPause();
                activity.PerformResume();
                break;
            case "back":
                activity.OnBackPressed();
                break;
            case "answer":
                StandIn.Device.NextAnswer = argument == "yes";
                break;
            case "battery":
                StandIn.Device.BatteryLevel = int.Parse(argument);
                break;
            case "show":
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static MasterDetailPage MainPage => (MasterDetailPage)Application.Current.MainPage;

    static Page CurrentPage => MainPage.Detail is NavigationPage navigation ? navigation.CurrentPage : MainPage.Detail;

    static Element Find(string name) =>
        CurrentPage.FindByName<Element>(name) ?? MainPage.Master.FindByName<Element>(name) ?? throw new ArgumentException("no view named " + name);

    // A user reaches only what is visible and enabled.
    static Element Shown(Element element)
    {
        for (Element e = element; e != null; e = e.Parent)
            if (e is VisualElement visual && (!visual.IsVisible || !visual.IsEnabled))
                throw new ArgumentException(element.StyleId + " is not shown or not enabled");
        return element;
    }

    static void Tap(Element element)
    {
        switch (element)
        {
            case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
            // Raises only Clicked; a touch on an Android button also raises Pressed and Released.
            case IButtonController button: button.SendClicked(); break;
            default: throw new ArgumentException(element.StyleId + " cannot be tapped");
        }
    }

    static Switch Toggle(Element element) =>
        element as Switch ?? ((IElementController)element).LogicalChildren.Select(Toggle).FirstOrDefault(s => s != null);

    // The list's renderer: one cell per item of the list's current ItemsSource, made from its
    // ItemTemplate and bound to that item when the row is first printed or tapped.
    static readonly Dictionary<ListView, (IEnumerable Source, Dictionary<object, Cell> Cells)> rows = new Dictionary<ListView, (IEnumerable, Dictionary<object, Cell>)>();

    static Cell Row(ListView list, object item)
    {
        if (!rows.TryGetValue(list, out var shown) || shown.Source != list.ItemsSource)
            rows[list] = shown = (list.ItemsSource, new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance));
        if (!shown.Cells.TryGetValue(item, out Cell cell))
        {
            shown.Cells[item] = cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
        }
        return cell;
    }

    static void PrintScreen()
    {
        var screen = new StringBuilder();
        StandIn.MainThread.Invoke(() =>
        {
            Page page = CurrentPage;
            screen.AppendLine("== " + page.Title + " ==");
            Describe(page, screen, "");
        });
        foreach (string evento in StandIn.Device.TakeEvents())
            screen.AppendLine(evento);
        screen.AppendLine("== end ==");
        Console.Write(screen.ToString());
        Console.Out.Flush();
    }

    static void Describe(Element element, StringBuilder screen, string indent)
    {
        if (element is VisualElement visual && !visual.IsVisible) return;
        string name = element.StyleId ?? element.GetType().Name;
        switch (element)
        {
            case Label label when !string.IsNullOrEmpty(label.Text):
                screen.AppendLine(indent + "label " + name + ": " + label.Text);
                break;
            case Image image:
                screen.AppendLine(indent + "image " + name + ": " + (image.Source as FileImageSource)?.File);
                break;
            case ImageButton button:
                screen.AppendLine(indent + "button " + name + ": " + (button.Source as FileImageSource)?.File);
                break;
            case Button button:
                screen.AppendLine(indent + "button " + name + ": " + button.Text);
                break;
            case Entry entry:
                screen.AppendLine(indent + "entry " + name + ": " + entry.Text);
                break;
            case Switch toggle:
                screen.AppendLine(indent + "switch " + name + ": " + (toggle.IsToggled ? "on" : "off"));
                break;
            case ListView list:
                foreach (object item in list.ItemsSource ?? new object[0])
                {
                    Cell cell = Row(list, item);
                    var row = new StringBuilder();
                    if (cell is TextCell text) row.Append(text.Text);
                    if (cell is ViewCell view) row.Append(string.Join(" ", Texts(view.View)));
                    screen.AppendLine(indent + "row " + name + ": " + row);
                }
                return;
        }
        foreach (Element child in ((IElementController)element).LogicalChildren)
            Describe(child, screen, indent);
    }

    static IEnumerable<string> Texts(Element element)
    {
        if (element is VisualElement visual && !visual.IsVisible) yield break;
        if (element is Label label && !string.IsNullOrEmpty(label.Text)) yield return label.Text;
        if (element is Switch toggle) yield return toggle.IsToggled ? "[on]" : "[off]";
        foreach (Element child in ((IElementController)element).LogicalChildren)
            foreach (string text in Texts(child))
                yield return text;
    }
}
