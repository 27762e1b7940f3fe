// Stand-in for Xamarin.Forms.Platform.Android.Platform: renderers for elements, and (stand-in plumbing, not
// Xamarin.Forms' API) what the device's screen shows: the displayed page, realised with its renderers and the rows
// of its item views, and the alerts open over it. Everything here runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        class Row
        {
            public object Item;
            public View View;
        }

        static ConditionalWeakTable<ItemsView, List<Row>> rows = new ConditionalWeakTable<ItemsView, List<Row>>();
        static ConditionalWeakTable<VisualElement, object> realised = new ConditionalWeakTable<VisualElement, object>();
        static readonly List<object> dialogs = new List<object>();
        static VisualElement focused;
        static Shell watchedShell;

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return (IVisualElementRenderer)element.GetValue(RendererProperty);
        }

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            element.SetValue(RendererProperty, renderer);
        }

        /// <summary>
        /// The renderer exported for the element's type ([assembly: ExportRenderer]), set to the element; null when
        /// none is exported (the headless platform draws nothing itself).
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            Type type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                return null;
            }
            ConstructorInfo withContext = type.GetConstructor(new[] { typeof(Context) });
            var renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { context }) : Activator.CreateInstance(type));
            renderer.SetElement(element);
            SetRenderer(element, renderer);
            return renderer;
        }

        /// <summary>The activity that shows the app (the last to call LoadApplication).</summary>
        public static FormsAppCompatActivity Activity { get; private set; }

        /// <summary>The alerts and action sheets open (AlertArguments, ActionSheetArguments), oldest first.</summary>
        public static IReadOnlyList<object> Dialogs
        {
            get { return dialogs; }
        }

        /// <summary>
        /// Presses the button named text on the newest dialog: an alert's accept gives true, its cancel false; an
        /// action sheet gives the button's text. False when the dialog has no such button.
        /// </summary>
        public static bool AnswerDialog(string text)
        {
            if (dialogs.Count == 0)
            {
                return false;
            }
            object dialog = dialogs[dialogs.Count - 1];
            if (dialog is AlertArguments alert)
            {
                if (alert.Accept != null && alert.Accept == text)
                {
                    dialogs.Remove(dialog);
                    alert.SetResult(true);
                    return true;
                }
                if (alert.Cancel == text)
                {
                    dialogs.Remove(dialog);
                    alert.SetResult(false);
                    return true;
                }
                return false;
            }
            var sheet = (ActionSheetArguments)dialog;
            if (text == sheet.Cancel || text == sheet.Destruction || (sheet.Buttons != null && sheet.Buttons.Contains(text)))
            {
                dialogs.Remove(dialog);
                sheet.SetResult(text);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The back key on the newest dialog: it closes as cancelled (an alert gives false, an action sheet its
        /// cancel text). False when no dialog is open.
        /// </summary>
        public static bool DismissDialog()
        {
            if (dialogs.Count == 0)
            {
                return false;
            }
            object dialog = dialogs[dialogs.Count - 1];
            dialogs.Remove(dialog);
            if (dialog is AlertArguments alert)
            {
                alert.SetResult(false);
            }
            else
            {
                ((ActionSheetArguments)dialog).SetResult(((ActionSheetArguments)dialog).Cancel);
            }
            return true;
        }

        /// <summary>
        /// The page on the screen: the top modal page, else the main page, through the shell's current section
        /// (its pushed page, or its content's page, created now if the shell has not yet had it made).
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Application application = Application.Current;
                Page main = application?.MainPage;
                if (main == null)
                {
                    return null;
                }
                IReadOnlyList<Page> modals = main.Navigation.ModalStack;
                return Displayed(modals.Count > 0 ? modals[modals.Count - 1] : main);
            }
        }

        static Page Displayed(Page page)
        {
            switch (page)
            {
                case Shell shell:
                    ShellSection section = shell.CurrentItem?.CurrentItem;
                    if (section == null)
                    {
                        return shell;
                    }
                    if (section.Stack.Count > 1)
                    {
                        return section.Stack[section.Stack.Count - 1];
                    }
                    ShellContent content = section.CurrentItem;
                    return content == null ? shell : ((IShellContentController)content).GetOrCreateContent();
                case NavigationPage navigation:
                    return navigation.CurrentPage == null ? navigation : Displayed(navigation.CurrentPage);
                case FlyoutPage flyout:
                    return flyout.Detail == null ? flyout : Displayed(flyout.Detail);
                case MultiPage<Page> tabs:
                    return tabs.CurrentPage == null ? tabs : Displayed(tabs.CurrentPage);
                default:
                    return page;
            }
        }

        /// <summary>
        /// Realises what is on the screen as the Android platform would: the displayed page is created, and each
        /// element under it gets its exported renderer, is platform-enabled, and has its item views' rows made.
        /// </summary>
        public static void Realize()
        {
            Page main = Application.Current?.MainPage;
            if (main == null)
            {
                return;
            }
            WatchShell(main as Shell);
            RealiseElement(main, false);
            Page page = CurrentPage;
            if (page != null)
            {
                RealiseElement(page, true);
            }
        }

        static void RealiseElement(Element element, bool withChildren)
        {
            if (element is VisualElement visual && !realised.TryGetValue(visual, out object unused))
            {
                realised.Add(visual, null);
                visual.FocusChangeRequested += OnFocusChangeRequested;
                if (!(visual is Page))
                {
                    CreateRendererWithContext(visual, Activity);
                }
                visual.IsPlatformEnabled = true;
            }
            if (!withChildren)
            {
                return;
            }
            if (element is ItemsView items)
            {
                foreach (View row in GetRows(items))
                {
                    RealiseElement(row, true);
                }
                return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                RealiseElement(child, true);
            }
        }

        /// <summary>
        /// The rows of an item view, one realised ItemTemplate per item of ItemsSource (the item its binding
        /// context), in item order. A row is kept while its item stays in the source.
        /// </summary>
        public static IReadOnlyList<View> GetRows(ItemsView itemsView)
        {
            List<Row> current = rows.GetOrCreateValue(itemsView);
            List<object> items;
            try
            {
                items = itemsView.ItemsSource == null ? new List<object>() : itemsView.ItemsSource.Cast<object>().ToList();
            }
            catch (InvalidOperationException)
            {
                return current.Select(r => r.View).ToList();
            }

            var unused = new List<Row>(current);
            var result = new List<Row>();
            foreach (object item in items)
            {
                int index = unused.FindIndex(r => SameItem(r.Item, item));
                if (index >= 0)
                {
                    result.Add(unused[index]);
                    unused.RemoveAt(index);
                }
                else
                {
                    result.Add(new Row { Item = item, View = CreateRow(itemsView, item) });
                }
            }
            foreach (Row row in unused)
            {
                itemsView.RemoveLogicalChild(row.View);
            }
            current.Clear();
            current.AddRange(result);
            return result.Select(r => r.View).ToList();
        }

        static bool SameItem(object a, object b)
        {
            if (a == null || b == null || !a.GetType().IsValueType && !(a is string))
            {
                return ReferenceEquals(a, b);
            }
            return a.Equals(b);
        }

        static View CreateRow(ItemsView itemsView, object item)
        {
            DataTemplate template = itemsView.ItemTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, itemsView);
            }
            object content = template?.CreateContent();
            View view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            itemsView.AddLogicalChild(view);
            return view;
        }

        /// <summary>
        /// One element has the focus at a time, as on Android; a focus request always succeeds.
        /// </summary>
        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (e.Focus)
            {
                if (focused != null && focused != element)
                {
                    focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                }
                focused = element;
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
            else
            {
                if (focused == element)
                {
                    focused = null;
                }
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            e.Result = true;
        }

        static void WatchShell(Shell shell)
        {
            if (shell == watchedShell)
            {
                return;
            }
            if (watchedShell != null)
            {
                watchedShell.Navigated -= OnShellNavigated;
            }
            watchedShell = shell;
            if (shell != null)
            {
                shell.Navigated += OnShellNavigated;
            }
        }

        /// <summary>
        /// After a navigation the platform shows the new page at once, which makes a shell content's page.
        /// </summary>
        static void OnShellNavigated(object sender, ShellNavigatedEventArgs e)
        {
            if (Activity != null && Activity.IsResumed)
            {
                Realize();
            }
        }

        internal static void Show(FormsAppCompatActivity activity)
        {
            if (Activity != null && Activity != activity)
            {
                Unsubscribe(Activity);
            }
            Activity = activity;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(activity, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, arguments) => Open(page, arguments));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, arguments) => Open(page, arguments));
        }

        /// <summary>A dialog of a page of the shown app opens on the main thread.</summary>
        static void Open(Page page, object arguments)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(() => Open(page, arguments));
                return;
            }
            if (IsShown(page))
            {
                dialogs.Add(arguments);
            }
        }

        static bool IsShown(Element element)
        {
            while (element.Parent != null)
            {
                element = element.Parent;
            }
            return element == Application.Current;
        }

        static void Unsubscribe(FormsAppCompatActivity activity)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(activity, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName);
        }

        /// <summary>
        /// Forgets the shown app (the device calls this when it stops): dialogs, focus, rows and subscriptions.
        /// </summary>
        public static void Reset()
        {
            if (Activity != null)
            {
                Unsubscribe(Activity);
            }
            Activity = null;
            WatchShell(null);
            dialogs.Clear();
            focused = null;
            rows = new ConditionalWeakTable<ItemsView, List<Row>>();
            realised = new ConditionalWeakTable<VisualElement, object>();
        }
    }
}
