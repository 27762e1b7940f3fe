/*
 * Renders a horizontal row of page-number buttons for a paged list and reports clicks through a
 * bound command. Any change to CurrentPage, MaxButtonsCount, PageSize, TotalCount or
 * AllwaysShowPagination goes through PagerPropertyChanged into CreatePageItems. CreatePageItems
 * discards the old children, asks getPageNumbers for a list of labels, and turns each number into
 * a Button and each empty string into a spacer Label. A click sets CurrentPage, which rebuilds the
 * row with the new highlight, and then passes the page number to PagingCommand. The colors are
 * read only during a rebuild, so changing a color alone does not repaint existing buttons.
 */
using MiveRex.WinLssInventory.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataPager : StackLayout
    {
        #region Bindable Properties

        /// <summary>
        /// Receives the 1-based page number of a clicked button; with no command bound, a click
        /// does nothing and does not even change CurrentPage.
        /// </summary>
        public static readonly BindableProperty PagingCommandProperty = BindableProperty.Create("PagingCommand", typeof(IAsyncCommand<int>), typeof(DataPager), null, BindingMode.TwoWay);
        /// <summary>
        /// The default of -1 matches no button, because page labels start at 1, so nothing is
        /// highlighted until a page is set.
        /// </summary>
        public static readonly BindableProperty CurrentPageProperty = BindableProperty.Create("CurrentPage", typeof(int), typeof(DataPager), -1, BindingMode.TwoWay, propertyChanged: PagerPropertyChanged);
        public static readonly BindableProperty MaxButtonsCountProperty = BindableProperty.Create("MaxButtonsCount", typeof(int), typeof(DataPager), 4, BindingMode.TwoWay, propertyChanged: PagerPropertyChanged);
        public static readonly BindableProperty PageSizeProperty = BindableProperty.Create("PageSize", typeof(int), typeof(DataPager), 20, BindingMode.TwoWay, propertyChanged: PagerPropertyChanged);
        /// <summary>
        /// The default of -1 gives PagesCount 0 (the ceiling of -1/20 is 0), so the pager starts
        /// with no buttons.
        /// </summary>
        public static readonly BindableProperty TotalCountProperty = BindableProperty.Create("TotalCount", typeof(int), typeof(DataPager), -1, BindingMode.TwoWay, propertyChanged: PagerPropertyChanged);
        public static readonly BindableProperty HighlightingBackgroundColorProperty = BindableProperty.Create("HighlightingBackgroundColor", typeof(Color), typeof(DataPager), Color.Blue, BindingMode.TwoWay);
        public static readonly BindableProperty HighlightingTextColorProperty = BindableProperty.Create("HighlightingTextColor", typeof(Color), typeof(DataPager), Color.White, BindingMode.TwoWay);
        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColor", typeof(Color), typeof(DataPager), Color.LightGray, BindingMode.TwoWay);
        public static readonly BindableProperty ButtonTextColorProperty = BindableProperty.Create("ButtonTextColor", typeof(Color), typeof(DataPager), Color.DarkGray, BindingMode.TwoWay);
        /// <summary>
        /// When false, CreatePageItems hides the pager whenever there is at most one page.
        /// </summary>
        public static readonly BindableProperty AllwaysShowPaginationProperty = BindableProperty.Create("AllwaysShowPagination", typeof(bool), typeof(DataPager), true, BindingMode.TwoWay, propertyChanged: PagerPropertyChanged);

        #endregion Bindable Properties

        public IAsyncCommand<int> PagingCommand
        {
            get
            {
                return (IAsyncCommand<int>)GetValue(PagingCommandProperty);
            }
            set
            {
                SetValue(PagingCommandProperty, value);
            }
        }
        public int CurrentPage
        {
            get
            {
                return (int)GetValue(CurrentPageProperty);
            }
            set
            {
                SetValue(CurrentPageProperty, value);
            }
        }
        public int MaxButtonsCount
        {
            get
            {
                return (int)GetValue(MaxButtonsCountProperty);
            }
            set
            {
                SetValue(MaxButtonsCountProperty, value);
                // SetValue already triggers PagerPropertyChanged when the value changes; this call
                // also rebuilds when the value is unchanged. PageSize and TotalCount below follow
                // the same pattern.
                CreatePageItems();
            }
        }
        public int PagesCount
        {
            get
            {
                // Rounds up so a partial last page counts. For example, TotalCount 45 with
                // PageSize 20 gives ceiling(2.25) = 3 pages.
                return (int)Math.Ceiling((double)TotalCount / PageSize);
            }
        }
        public int PageSize
        {
            get
            {
                return (int)GetValue(PageSizeProperty);
            }
            set
            {
                SetValue(PageSizeProperty, value);
                CreatePageItems();
            }
        }
        public int TotalCount
        {
            get
            {
                return (int)GetValue(TotalCountProperty);
            }
            set
            {
                SetValue(TotalCountProperty, value);
                CreatePageItems();
            }
        }
        public Color HighlightingBackgroundColor
        {
            get
            {
                return (Color)GetValue(HighlightingBackgroundColorProperty);
            }
            set
            {
                SetValue(HighlightingBackgroundColorProperty, value);
            }
        }
        public Color HighlightingTextColor
        {
            get
            {
                return (Color)GetValue(HighlightingTextColorProperty);
            }
            set
            {
                SetValue(HighlightingTextColorProperty, value);
            }
        }
        public Color ButtonBackgroundColor
        {
            get
            {
                return (Color)GetValue(ButtonBackgroundColorProperty);
            }
            set
            {
                SetValue(ButtonBackgroundColorProperty, value);
            }
        }
        public Color ButtonTextColor
        {
            get
            {
                return (Color)GetValue(ButtonTextColorProperty);
            }
            set
            {
                SetValue(ButtonTextColorProperty, value);
            }
        }
        public bool AllwaysShowPagination
        {
            get
            {
                return (bool)GetValue(AllwaysShowPaginationProperty);
            }
            set
            {
                SetValue(AllwaysShowPaginationProperty, value);
            }
        }

        public DataPager()
        {
            InitializeComponent();
            // Lays the buttons out side by side and centers the row in the space it is given.
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.IsEnabled = true;
        }
        static void PagerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DataPager control = (DataPager)bindable;
            control.CreatePageItems();
        }

        /// <summary>
        /// Both ends are inclusive; when last is less than first the result is empty, e.g.
        /// GetRange(1, 0) when there are zero pages.
        /// </summary>
        private string[] GetRange(int first, int last)
        {
            List<string> range = new List<string>();
            for (int i = first; i <= last; i++)
            {
                range.Add(string.Format("{0}", i));
            }
            return range.ToArray();
        }
        /// <summary>
        /// Returns the labels in display order, with an empty string marking a gap. Page 1 and the
        /// last page stay visible, and a window of pages around CurrentPage fills the middle; near
        /// either end the window snaps to that end.
        /// </summary>
        private string[] getPageNumbers()
        {
            List<string> pages = new List<string>();

            // When there are few enough pages, all of them are shown: 3 pages with 4 buttons gives
            // 1,2,3.
            if (PagesCount <= MaxButtonsCount)
            {
                return GetRange(1, PagesCount);
            }

            // With the default MaxButtonsCount of 4: half = 2, start = floor(1.5) = 1 and end = 2
            // - 1 - 1 = 0, so the middle window runs from CurrentPage-1 to CurrentPage+1.
            int half = MaxButtonsCount - 2;
            int start = (int)Math.Floor(half - 0.5);
            int end = half - 1 - start;

            // Near the start: with 10 pages and CurrentPage 2, 2 - 1 <= 2 gives 1,2,3,4, gap, 10.
            // A CurrentPage of -1 also lands here.
            if (CurrentPage - start <= 2)
            {
                pages.AddRange(GetRange(1, half + 2));
                pages.Add("");
                pages.Add(PagesCount.ToString());
                return pages.ToArray();
            }
            // Near the end: with 10 pages and CurrentPage 9, 9 + 0 >= 9 gives 1, gap, 7,8,9,10.
            if (CurrentPage + end >= PagesCount - 1)
            {
                pages.AddRange(new string[] { "1", "" });
                pages.AddRange(GetRange(PagesCount - MaxButtonsCount + 1, PagesCount));
                return pages.ToArray();
            }
            // Middle: with 10 pages and CurrentPage 5 the result is 1, gap, 4,5,6, gap, 10.
            pages.AddRange(new string[] { "1", "" });
            pages.AddRange(GetRange(CurrentPage - start, CurrentPage + end + 1));
            pages.Add("");
            pages.Add(PagesCount.ToString());
            return pages.ToArray();
        }
        private void CreatePageItems()
        {
            // Detaches the handler from the buttons about to be removed so that they no longer
            // call into this pager.
            foreach (View view in this.Children)
            {
                if (view is Button)
                {
                    (view as Button).Clicked -= Button_Clicked;
                }
            }
            Children.Clear();
            string[] items = getPageNumbers();
            foreach (string item in items)
            {
                if (!String.IsNullOrEmpty(item))
                {
                    Button button = new Button();
                    button.Text = item;
                    button.Clicked += Button_Clicked;
                    // Non-empty items are always digits from GetRange or PagesCount.ToString, so
                    // the conversion cannot fail here.
                    button.BackgroundColor = Convert.ToInt32(item) == CurrentPage ? HighlightingBackgroundColor : ButtonBackgroundColor;
                    button.TextColor = Convert.ToInt32(item) == CurrentPage ? HighlightingTextColor : ButtonTextColor;
                    Children.Add(button);
                }
                else
                {
                    //Placeholder
                    Label placeHolder = new Label();
                    // A gap is an empty fixed-width label rather than a button, so it cannot be
                    // clicked.
                    placeHolder.WidthRequest = 20;
                    Children.Add(placeHolder);
                }
            }
            if (AllwaysShowPagination)
            {
                this.IsVisible = true;
            }
            else
            {
                // Zero pages, as with the default TotalCount of -1, also hide the pager.
                this.IsVisible = PagesCount > 1;
            }
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (PagingCommand != null)
            {
                int index = Converter.ToInt32(button.Text, 0);
                // Setting CurrentPage rebuilds the whole row, which removes this button and
                // highlights the new page before the command runs.
                CurrentPage = index;
                // The task is not awaited, so the handler returns while the command may still be
                // running.
                PagingCommand.ExecuteAsync(index);
            }
        }
    }
}
