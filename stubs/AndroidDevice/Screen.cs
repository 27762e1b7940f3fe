// What the device's screen shows of a page: its visible elements in tree order, printed one a line (a row of an
// item view on one line), and found by the text a user would read or the name a test would give.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    internal static class Screen
    {
        internal sealed class Shown
        {
            public Element Element;
            public string Kind;
            public int Number;
            public bool InRow;

            /// <summary>How a command names an element that shows nothing to read by: "button 3".</summary>
            public string Name
            {
                get { return Names(Element).FirstOrDefault() ?? Kind + " " + Number; }
            }
        }

        /// <summary>The visible elements under root, in tree order (item views give their rows).</summary>
        public static IEnumerable<Element> Visible(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return root;
            IEnumerable<Element> children = root is ItemsView items
                ? Platform.GetRows(items)
                : ((IElementController)root).LogicalChildren.ToList();
            foreach (Element child in children)
            {
                foreach (Element element in Visible(child))
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// The elements the screen shows, in tree order, each numbered among the shown elements of its kind (those
        /// in rows too, which print within their row's line).
        /// </summary>
        public static List<Shown> ShownOn(Page page)
        {
            var shown = new List<Shown>();
            var counts = new Dictionary<string, int>();
            foreach (Element element in Visible(page))
            {
                string kind = KindOf(element);
                if (kind == null)
                {
                    continue;
                }
                counts[kind] = counts.TryGetValue(kind, out int count) ? count + 1 : 1;
                shown.Add(new Shown { Element = element, Kind = kind, Number = counts[kind], InRow = IsInRow(element) });
            }
            return shown;
        }

        public static string Print(Page page, IReadOnlyList<object> dialogs)
        {
            var text = new StringBuilder();
            text.AppendLine("page: " + (page == null ? "(none)" : page.GetType().Name));
            if (!string.IsNullOrEmpty(page?.Title))
            {
                text.AppendLine("title: " + page.Title);
            }
            foreach (object dialog in dialogs)
            {
                text.AppendLine(PrintDialog(dialog));
            }
            if (page == null)
            {
                return text.ToString();
            }
            List<Shown> shown = ShownOn(page);
            foreach (Shown item in shown.Where(s => !s.InRow))
            {
                if (item.Kind == "row")
                {
                    var parts = new HashSet<Element>(Visible(item.Element));
                    text.AppendLine("row: " + string.Join(" | ", shown.Where(s => s.InRow && parts.Contains(s.Element)).Select(Part).Where(p => !string.IsNullOrEmpty(p))));
                }
                else
                {
                    text.AppendLine(item.Kind + ": " + Part(item));
                }
            }
            return text.ToString();
        }

        static string PrintDialog(object dialog)
        {
            if (dialog is AlertArguments alert)
            {
                string buttons = (alert.Accept != null ? "[" + alert.Accept + "] " : "") + "[" + alert.Cancel + "]";
                return "alert: " + alert.Title + " | " + alert.Message + " " + buttons;
            }
            var sheet = (ActionSheetArguments)dialog;
            var names = new List<string>();
            if (sheet.Buttons != null)
            {
                names.AddRange(sheet.Buttons);
            }
            if (sheet.Destruction != null)
            {
                names.Add(sheet.Destruction);
            }
            if (sheet.Cancel != null)
            {
                names.Add(sheet.Cancel);
            }
            return "action sheet: " + sheet.Title + " " + string.Join(" ", names.Select(n => "[" + n + "]"));
        }

        static string KindOf(Element element)
        {
            if (element.Parent is ItemsView)
            {
                return "row";
            }
            switch (element)
            {
                case Label label:
                    return "label";
                case Entry entry:
                    return "entry";
                case Editor editor:
                    return "editor";
                case Button button:
                    return "button";
                case CheckBox checkBox:
                    return "checkbox";
                case RadioButton radio:
                    return "radio";
            }
            return IsCheckEdit(element) ? "checkbox" : null;
        }

        /// <summary>
        /// What an element shows: a label its text; an entry its placeholder in brackets and its text; a button its
        /// text; a check box its state. One with nothing to read by shows its name in parentheses.
        /// </summary>
        static string Part(Shown item)
        {
            switch (item.Element)
            {
                case Label label:
                    return LabelText(label);
                case Entry entry:
                    return "[" + (PlaceholderOf(entry) ?? item.Name) + "] " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + Disabled(entry);
                case Editor editor:
                    return "[" + (PlaceholderOf(editor) ?? item.Name) + "] " + editor.Text + Disabled(editor);
                case Button button:
                    return (string.IsNullOrEmpty(button.Text) ? "(" + item.Name + ")" : button.Text) + Disabled(button);
                case CheckBox checkBox:
                    return Check(checkBox.IsChecked) + " (" + item.Name + ")" + Disabled(checkBox);
                case RadioButton radio:
                    return Check(radio.IsChecked) + " " + (radio.Content as string ?? "(" + item.Name + ")") + Disabled(radio);
                case VisualElement checkEdit when IsCheckEdit(checkEdit):
                    var isChecked = (bool?)checkEdit.GetType().GetProperty("IsChecked").GetValue(checkEdit);
                    return (isChecked == null ? "[-]" : Check(isChecked.Value)) + " (" + item.Name + ")" + Disabled(checkEdit);
                default:
                    return null;
            }
        }

        static bool IsInRow(Element element)
        {
            for (Element parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.Parent is ItemsView)
                {
                    return true;
                }
            }
            return false;
        }

        static string Check(bool isChecked)
        {
            return isChecked ? "[x]" : "[ ]";
        }

        static string Disabled(VisualElement element)
        {
            return element.IsEnabled ? "" : " (disabled)";
        }

        /// <summary>DevExpress' CheckEdit (a stand-in of another assembly): a checkable view with Toggle().</summary>
        public static bool IsCheckEdit(Element element)
        {
            for (Type type = element.GetType(); type != null; type = type.BaseType)
            {
                if (type.Name == "CheckEdit")
                {
                    return true;
                }
            }
            return false;
        }

        static string LabelText(Label label)
        {
            if (label.FormattedText != null)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }
            return label.Text;
        }

        /// <summary>The text an element shows (null when it shows none).</summary>
        static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return LabelText(label);
                case Button button:
                    return button.Text;
                case InputView input:
                    return input is Entry entry && entry.IsPassword ? null : input.Text;
                case RadioButton radio:
                    return radio.Content as string;
                default:
                    return null;
            }
        }

        /// <summary>An entry's placeholder, or the label text of an editor that floats one instead.</summary>
        static string PlaceholderOf(Element element)
        {
            string placeholder = (element as Entry)?.Placeholder ?? (element as Editor)?.Placeholder;
            if (string.IsNullOrEmpty(placeholder))
            {
                placeholder = element.GetType().GetProperty("LabelText", BindingFlags.Public | BindingFlags.Instance)?.GetValue(element) as string;
            }
            return string.IsNullOrEmpty(placeholder) ? null : placeholder;
        }

        static IEnumerable<string> Names(Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId))
            {
                yield return element.StyleId;
            }
            if (!string.IsNullOrEmpty(element.AutomationId))
            {
                yield return element.AutomationId;
            }
        }

        /// <summary>
        /// Whether a user would call the element key: its text, placeholder, AutomationId or x:Name.
        /// </summary>
        public static bool Matches(Element element, string key)
        {
            if (TextOf(element) == key || PlaceholderOf(element) == key || Names(element).Contains(key))
            {
                return true;
            }
            for (Element scope = element; scope != null; scope = scope.Parent)
            {
                if (NameScope.GetNameScope(scope) is INameScope names && FindByName(names, key) == element)
                {
                    return true;
                }
            }
            return false;
        }

        static object FindByName(INameScope names, string key)
        {
            try
            {
                return names.FindByName(key);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
