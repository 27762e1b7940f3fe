/*
 * Builds in code a detail page for one item: a green header with a back button, a title and a
 * processed count, then a quantity editor, rows for prices, expiry, lot, stock and producer, and a
 * dimming overlay with a spinner. Every shown value and button action is a binding to properties
 * and commands of ReviewDosageItemDetailViewModel, so the page holds no item data itself. Small
 * static helpers create the grid rows, columns, labels, buttons and overlay boxes that
 * InitializeComponent assembles.
 */
using DevExpress.XamarinForms.Editors;
using MiveRex.WinLssInventory.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable disable
namespace MiveRex.WinLssInventory.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReviewDosageItemDetailPage : ContentPage
{
  /// <summary>
  /// Quantity entry; the page passes this control itself to the view model as the parameter of both
  /// the appearing command and the return-key command.
  /// </summary>
  private Entry borderEntry1;
  private StackLayout stackLayoutSpinningIcon;

  public ReviewDosageItemDetailPage()
  {
    InitializeComponent();
    // Replaces the view model set inside InitializeComponent with a new instance, so bindings
    // re-resolve against this one.
    this.BindingContext = new ReviewDosageItemDetailViewModel();
  }

  private static readonly Color HeaderColor = Color.FromRgb(4, 136, 76);
  private static readonly Color AccentColor = Color.FromRgb(70, 184, 142);
  private static readonly Color CaptionColor = Color.FromRgb(130, 128, 128);
  private static readonly Color OverlayColor = Color.FromRgba(0, 0, 0, 128);

  private void InitializeComponent()
  {
    ReviewDosageItemDetailViewModel itemDetailPageViewModel = new ReviewDosageItemDetailViewModel();

    borderEntry1 = new Entry
    {
      BackgroundColor = Color.White,
      Keyboard = Keyboard.Numeric,
      TextColor = Color.Black
    };
    stackLayoutSpinningIcon = new StackLayout
    {
      HorizontalOptions = LayoutOptions.CenterAndExpand,
      VerticalOptions = LayoutOptions.CenterAndExpand
    };

    BackgroundColor = Color.FromRgb(238, 238, 238);
    NavigationPage.SetHasBackButton(this, false);
    NavigationPage.SetHasNavigationBar(this, false);
    Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
    Shell.SetNavBarIsVisible(this, false);
    BindingContext = itemDetailPageViewModel;

    EventToCommandBehavior appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
    appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageAppearingCommand");
    appearingBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(".", source: borderEntry1));
    Behaviors.Add(appearingBehavior);

    EventToCommandBehavior disappearingBehavior = new EventToCommandBehavior { EventName = "Disappearing" };
    disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageDisappearingCommand");
    Behaviors.Add(disappearingBehavior);

    BackButtonBehavior backButtonBehavior = new BackButtonBehavior();
    backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "OnGoBackCommand");
    Shell.SetBackButtonBehavior(this, backButtonBehavior);

    Grid rootGrid = new Grid();
    AddRows(rootGrid, new GridLength(50), GridLength.Auto);
    AddColumns(rootGrid, GridLength.Star);

    // Header bar
    Grid headerGrid = new Grid { BackgroundColor = HeaderColor };
    AddRows(headerGrid, Stars(1), Stars(3), Stars(1));
    AddColumns(headerGrid, GridLength.Auto, new GridLength(1), new GridLength(10), GridLength.Star, new GridLength(1), new GridLength(100), new GridLength(1));

    SimpleButton goBackButton = new SimpleButton
    {
      Margin = new Thickness(0),
      Padding = new Thickness(0),
      HorizontalContentAlignment = TextAlignment.Center,
      VerticalContentAlignment = TextAlignment.Center,
      BackgroundColor = HeaderColor,
      HeightRequest = 40,
      HorizontalOptions = LayoutOptions.Center,
      Icon = ImageSource.FromFile("arrow_left_icon.xml"),
      IconColor = Color.White,
      PressedIconColor = Color.White,
      TextColor = Color.White,
      VerticalOptions = LayoutOptions.Center,
      WidthRequest = 60
    };
    goBackButton.SetBinding(SimpleButton.CommandProperty, "OnGoBackCommand");
    AddToGrid(headerGrid, goBackButton, 1, 0);

    AddToGrid(headerGrid, new BoxView { BackgroundColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 1 }, 1, 1);

    Label titleLabel = new Label
    {
      Padding = new Thickness(7, 0, 0, 0),
      FontSize = 14,
      HeightRequest = 40,
      HorizontalOptions = LayoutOptions.Start,
      HorizontalTextAlignment = TextAlignment.Center,
      TextColor = Color.White,
      VerticalOptions = LayoutOptions.Center,
      VerticalTextAlignment = TextAlignment.Center
    };
    titleLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageTitle"));
    AddToGrid(headerGrid, titleLabel, 1, 3);

    AddToGrid(headerGrid, new BoxView { BackgroundColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 1 }, 1, 4);

    SimpleButton itemsProcessedButton = new SimpleButton
    {
      Margin = new Thickness(0),
      Padding = new Thickness(0),
      HorizontalContentAlignment = TextAlignment.Center,
      VerticalContentAlignment = TextAlignment.Center,
      BackgroundColor = HeaderColor,
      FontSize = 14,
      HeightRequest = 40,
      HorizontalOptions = LayoutOptions.Center,
      IconColor = Color.White,
      PressedIconColor = Color.White,
      TextColor = Color.White,
      VerticalOptions = LayoutOptions.Center
    };
    itemsProcessedButton.SetBinding(SimpleButton.TextProperty, "ItemsProcessedCount");
    AddToGrid(headerGrid, itemsProcessedButton, 1, 5);

    AddToGrid(headerGrid, new BoxView { VerticalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 1 }, 1, 6);

    AddToGrid(rootGrid, headerGrid, 0, 0);

    // Item content
    StackLayout contentStackLayout = new StackLayout { Padding = new Thickness(10) };

    Grid itemGrid = new Grid { BackgroundColor = Color.White };
    AddRows(itemGrid, Stars(60), Stars(1), Stars(2));
    AddColumns(itemGrid, Stars(3));

    Grid itemHeaderGrid = new Grid();
    Grid.SetRow(itemHeaderGrid, 0);

    StackLayout itemStackLayout = new StackLayout { Padding = new Thickness(10, 0, 10, 0) };

    Label itemCodeLabel = new Label { TextColor = Color.Black };
    itemCodeLabel.SetBinding(Label.TextProperty, "ItemCode");
    itemStackLayout.Children.Add(itemCodeLabel);

    Label itemNameLabel = new Label
    {
      FontAttributes = FontAttributes.Bold,
      FontSize = 21,
      TextColor = Color.Black
    };
    itemNameLabel.SetBinding(Label.TextProperty, "ItemName");
    itemStackLayout.Children.Add(itemNameLabel);

    Label itemNameSupplementLabel = new Label { TextColor = Color.Black };
    itemNameSupplementLabel.SetBinding(Label.TextProperty, "ItemNameSuplement");
    itemStackLayout.Children.Add(itemNameSupplementLabel);

    Label quantityCaptionLabel = new Label
    {
      Padding = new Thickness(0, 7, 0, 7),
      FontSize = 10,
      TextColor = CaptionColor
    };
    quantityCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageQuantity"));
    itemStackLayout.Children.Add(quantityCaptionLabel);

    Grid quantityGrid = new Grid();
    AddRows(quantityGrid, Stars(1));
    AddColumns(quantityGrid, Stars(1.7), Stars(1), Stars(1), Stars(1));

    Grid entryGrid = new Grid();
    Grid.SetRow(entryGrid, 0);
    Grid.SetColumn(entryGrid, 0);

    Frame entryFrame = new Frame
    {
      Padding = new Thickness(0),
      BorderColor = Color.Black
    };
    entryFrame.SetValue(CornerRadiusEffect.CornerRadiusProperty, new CornerRadius(5));

    borderEntry1.SetBinding(Entry.ReturnCommandProperty, "ItemQuantityEntryOnReturnCommand");
    borderEntry1.SetBinding(Entry.ReturnCommandParameterProperty, new Binding(".", source: borderEntry1));
    borderEntry1.SetBinding(Entry.TextProperty, "ItemQuantityToSave");
    entryFrame.Content = borderEntry1;
    entryGrid.Children.Add(entryFrame);
    quantityGrid.Children.Add(entryGrid);

    SimpleButton minusButton = CreateQuantityButton("MinusButtonOnClickCommand", "minus.xml", new Thickness(5, 0, 2, 0), Color.Black);
    minusButton.FontSize = 15;
    AddToGrid(quantityGrid, minusButton, 0, 1);

    SimpleButton plusButton = CreateQuantityButton("PlusButtonOnClickCommand", "plus.xml", new Thickness(2, 0, 5, 0), Color.Black);
    plusButton.FontSize = 15;
    AddToGrid(quantityGrid, plusButton, 0, 2);

    Grid saveButtonGrid = new Grid();
    Grid.SetRow(saveButtonGrid, 0);
    Grid.SetColumn(saveButtonGrid, 3);
    saveButtonGrid.Children.Add(CreateQuantityButton("SaveButtonOnClickCommand", "ok.xml", new Thickness(0), Color.White));
    quantityGrid.Children.Add(saveButtonGrid);

    itemStackLayout.Children.Add(quantityGrid);
    itemHeaderGrid.Children.Add(itemStackLayout);
    itemGrid.Children.Add(itemHeaderGrid);
    contentStackLayout.Children.Add(itemGrid);

    // Prices
    Grid pricesGrid = new Grid
    {
      Padding = new Thickness(0, 2, 0, 2),
      BackgroundColor = Color.White
    };
    AddRows(pricesGrid, Stars(1), Stars(1));
    AddColumns(pricesGrid, Stars(1), Stars(1), Stars(1));

    AddToGrid(pricesGrid, CreateCaptionLabel("ItemDetailPagePurchaseLabelText", new Thickness(10, 0, 0, 0), TextAlignment.Start), 0, 0);
    AddToGrid(pricesGrid, CreateValueLabel("ItemPurchasePrice", new Thickness(10, 0, 0, 0), TextAlignment.Start), 1, 0);
    AddToGrid(pricesGrid, CreateCaptionLabel("ItemDetailPageSaleLabelText", new Thickness(35, 0, 0, 0), TextAlignment.Center), 0, 1);
    AddToGrid(pricesGrid, CreateValueLabel("ItemSalePrice", new Thickness(40, 0, 0, 0), TextAlignment.Center), 1, 1);
    AddToGrid(pricesGrid, CreateCaptionLabel("ItemDetailPageVatLabelText", new Thickness(0, 0, 10, 0), TextAlignment.End), 0, 2);
    AddToGrid(pricesGrid, CreateValueLabel("ItemVAT", new Thickness(0, 0, 10, 0), TextAlignment.End), 1, 2);

    contentStackLayout.Children.Add(pricesGrid);

    // Details
    StackLayout detailsStackLayout = new StackLayout { Background = new SolidColorBrush(Color.White) };

    Grid expirationGrid = new Grid
    {
      Padding = new Thickness(0, 2, 0, 2),
      BackgroundColor = Color.White
    };
    AddRows(expirationGrid, Stars(1), Stars(1));
    AddColumns(expirationGrid, Stars(1), Stars(1));

    AddToGrid(expirationGrid, CreateCaptionLabel("ItemDetailPageExpirationDateLabelText", new Thickness(10, 0, 0, 0), TextAlignment.Start), 0, 0);
    AddToGrid(expirationGrid, CreateValueLabel("ItemExpirationDate", new Thickness(10, 0, 0, 0), TextAlignment.Start), 1, 0);
    AddToGrid(expirationGrid, CreateCaptionLabel("ItemDetailPageLotLabelText", new Thickness(0), TextAlignment.Start), 0, 1);
    AddToGrid(expirationGrid, CreateValueLabel("ItemLot", new Thickness(0), TextAlignment.Start), 1, 1);

    detailsStackLayout.Children.Add(expirationGrid);

    Grid stockGrid = new Grid
    {
      Padding = new Thickness(0, 2, 0, 2),
      BackgroundColor = Color.White
    };
    AddRows(stockGrid, Stars(1), Stars(1));
    AddColumns(stockGrid, Stars(1), Stars(1), Stars(1));

    AddToGrid(stockGrid, CreateCaptionLabel("ItemDetailPageCountAndLocationLabelText", new Thickness(10, 0, 0, 0), TextAlignment.Start), 0, 0);
    Label stockNoLabel = CreateValueLabel("StockNo", new Thickness(10, 0, 0, 0), TextAlignment.Start);
    stockNoLabel.FontSize = 14;
    AddToGrid(stockGrid, stockNoLabel, 1, 0);
    AddToGrid(stockGrid, CreateCaptionLabel("ItemDetailPageProducerLabelText", new Thickness(55, 0, 0, 0), TextAlignment.Start), 0, 1);
    Label producerLabel = CreateValueLabel("ItemProducer", new Thickness(55, 0, 0, 0), TextAlignment.Start);
    producerLabel.FontSize = 13;
    AddToGrid(stockGrid, producerLabel, 1, 1);

    detailsStackLayout.Children.Add(stockGrid);
    contentStackLayout.Children.Add(detailsStackLayout);

    AddToGrid(rootGrid, contentStackLayout, 1, 0);

    // Busy overlay
    rootGrid.Children.Add(CreateOverlayBox(0));
    rootGrid.Children.Add(CreateOverlayBox(1));
    rootGrid.Children.Add(CreateOverlayBox(2));

    Grid.SetRow(stackLayoutSpinningIcon, 1);
    stackLayoutSpinningIcon.SetBinding(VisualElement.IsVisibleProperty, "BoxViewSpinningIconVisibility");
    stackLayoutSpinningIcon.Children.Add(new ActivityIndicator
    {
      IsRunning = true,
      Color = Color.Azure
    });
    rootGrid.Children.Add(stackLayoutSpinningIcon);

    Content = rootGrid;
  }

  /// <summary>
  /// Builds a localized text binding from a resource key in code, calling the markup extension with
  /// no service provider.
  /// </summary>
  private static BindingBase Translate(string key) =>
    ((IMarkupExtension<BindingBase>) new TranslateExtension { Text = key }).ProvideValue(null);

  /// <summary>
  /// Proportional size: in the quantity row, Stars(1.7) beside three Stars(1) gives the entry
  /// 1.7/4.7, about 36%, of the width.
  /// </summary>
  private static GridLength Stars(double value) => new GridLength(value, GridUnitType.Star);

  private static void AddRows(Grid grid, params GridLength[] heights)
  {
    foreach (GridLength height in heights)
      grid.RowDefinitions.Add(new RowDefinition { Height = height });
  }

  private static void AddColumns(Grid grid, params GridLength[] widths)
  {
    foreach (GridLength width in widths)
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
  }

  private static void AddToGrid(Grid grid, View view, int row, int column)
  {
    Grid.SetRow(view, row);
    Grid.SetColumn(view, column);
    grid.Children.Add(view);
  }

  private static Label CreateCaptionLabel(string textKey, Thickness padding, TextAlignment alignment)
  {
    Label label = new Label
    {
      Padding = padding,
      FontSize = 10,
      HorizontalTextAlignment = alignment,
      TextColor = CaptionColor
    };
    label.SetBinding(Label.TextProperty, Translate(textKey));
    return label;
  }

  private static Label CreateValueLabel(string path, Thickness padding, TextAlignment alignment)
  {
    Label label = new Label
    {
      Padding = padding,
      HorizontalTextAlignment = alignment,
      TextColor = Color.Black
    };
    label.SetBinding(Label.TextProperty, path);
    return label;
  }

  private static SimpleButton CreateQuantityButton(string commandPath, string icon, Thickness margin, Color textColor)
  {
    SimpleButton button = new SimpleButton
    {
      Margin = margin,
      HorizontalContentAlignment = TextAlignment.Center,
      BackgroundColor = Color.White,
      BorderColor = AccentColor,
      BorderThickness = 2,
      CornerRadius = new CornerRadius(10),
      HorizontalOptions = LayoutOptions.End,
      Icon = ImageSource.FromFile(icon),
      IconColor = AccentColor,
      PressedIconColor = Color.White,
      TextColor = textColor,
      VerticalOptions = LayoutOptions.CenterAndExpand
    };
    button.SetBinding(SimpleButton.CommandProperty, commandPath);
    return button;
  }

  /// <summary>
  /// Dimming layer for one grid row, bound to the same flag as the spinner so both appear and
  /// vanish together.
  /// </summary>
  private static BoxView CreateOverlayBox(int row)
  {
    BoxView box = new BoxView
    {
      Opacity = 0.7,
      Color = OverlayColor
    };
    Grid.SetRow(box, row);
    box.SetBinding(VisualElement.IsVisibleProperty, "BoxViewSpinningIconVisibility");
    return box;
  }
}
