/*
 * Builds the item detail page in code, binding every control by property or command name to the
 * view model; a translucent overlay and spinner share one visibility flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using SimpleButton = DevExpress.XamarinForms.Editors.SimpleButton;

using MiveRex.WinLssInventory.ViewModels;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickInventoryItemDetailPage : ContentPage
    {
        /// <summary>
        /// Passed itself as the parameter of the appearing and return commands, so the view model
        /// receives this entry control.
        /// </summary>
        private Entry borderEntry1;
        private StackLayout stackLayoutSpinningIcon;

        public QuickInventoryItemDetailPage()
        {
            InitializeComponent();
            // Replaces the view model that InitializeComponent assigned, so all bindings resolve
            // against this instance.
            this.BindingContext = new QuickInventoryItemDetailViewModel();
        }

        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private void InitializeComponent()
        {
            var headerGreen = Color.FromHex("#04884C");
            var accentGreen = Color.FromHex("#46B88E");
            var captionGray = Color.FromHex("#828080");
            var overlayColor = Color.FromHex("#80000000");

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

            BackgroundColor = Color.FromHex("#EEEEEE");
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            Shell.SetNavBarIsVisible(this, false);
            BindingContext = new QuickInventoryItemDetailViewModel();

            var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageAppearingCommand");
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding(".", source: borderEntry1));
            Behaviors.Add(appearingBehavior);

            var disappearingBehavior = new EventToCommandBehavior { EventName = "Disappearing" };
            disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageDisappearingCommand");
            Behaviors.Add(disappearingBehavior);

            var backButtonBehavior = new BackButtonBehavior();
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "OnGoBackCommand");
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // Header bar
            var headerGrid = new Grid
            {
                BackgroundColor = headerGreen,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = new GridLength(100) },
                    new ColumnDefinition { Width = new GridLength(1) }
                }
            };

            var backButton = new SimpleButton
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalContentAlignment = TextAlignment.Center,
                VerticalContentAlignment = TextAlignment.Center,
                BackgroundColor = headerGreen,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                Icon = ImageSource.FromFile("arrow_left_icon.xml"),
                IconColor = Color.White,
                PressedIconColor = Color.White,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 60
            };
            backButton.SetBinding(SimpleButton.CommandProperty, "OnGoBackCommand");
            headerGrid.Children.Add(backButton, 0, 1);

            headerGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 1
            }, 1, 1);

            var titleLabel = new Label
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
            headerGrid.Children.Add(titleLabel, 3, 1);

            headerGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 1
            }, 4, 1);

            var processedCountButton = new SimpleButton
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalContentAlignment = TextAlignment.Center,
                VerticalContentAlignment = TextAlignment.Center,
                BackgroundColor = headerGreen,
                FontSize = 14,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                IconColor = Color.White,
                PressedIconColor = Color.White,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            processedCountButton.SetBinding(SimpleButton.TextProperty, "ItemsProcessedCount");
            headerGrid.Children.Add(processedCountButton, 5, 1);

            headerGrid.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 1
            }, 6, 1);

            rootGrid.Children.Add(headerGrid, 0, 0);

            // Page body
            var bodyLayout = new StackLayout { Padding = new Thickness(10) };

            var itemGrid = new Grid
            {
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };

            var itemInnerGrid = new Grid();
            var itemLayout = new StackLayout { Padding = new Thickness(10, 0, 10, 0) };

            var itemCodeLabel = new Label { TextColor = Color.Black };
            itemCodeLabel.SetBinding(Label.TextProperty, "ItemCode");
            itemLayout.Children.Add(itemCodeLabel);

            var itemNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 21,
                TextColor = Color.Black
            };
            itemNameLabel.SetBinding(Label.TextProperty, "ItemName");
            itemLayout.Children.Add(itemNameLabel);

            var itemNameSupplementLabel = new Label { TextColor = Color.Black };
            itemNameSupplementLabel.SetBinding(Label.TextProperty, "ItemNameSuplement");
            itemLayout.Children.Add(itemNameSupplementLabel);

            var quantityCaptionLabel = new Label
            {
                Padding = new Thickness(0, 7, 0, 7),
                FontSize = 10,
                TextColor = captionGray
            };
            quantityCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageQuantity"));
            itemLayout.Children.Add(quantityCaptionLabel);

            var quantityGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var entryGrid = new Grid();
            var entryFrame = new Frame
            {
                Padding = new Thickness(0),
                BorderColor = Color.Black
            };
            CornerRadiusEffect.SetCornerRadius(entryFrame, new CornerRadius(5));
            borderEntry1.SetBinding(Entry.ReturnCommandProperty, "ItemQuantityEntryOnReturnCommand");
            borderEntry1.SetBinding(Entry.ReturnCommandParameterProperty, new Binding(".", source: borderEntry1));
            borderEntry1.SetBinding(Entry.TextProperty, "ItemQuantityToSave");
            entryFrame.Content = borderEntry1;
            entryGrid.Children.Add(entryFrame, 0, 0);
            quantityGrid.Children.Add(entryGrid, 0, 0);

            var minusButton = new SimpleButton
            {
                Margin = new Thickness(5, 0, 2, 0),
                HorizontalContentAlignment = TextAlignment.Center,
                BackgroundColor = Color.White,
                BorderColor = accentGreen,
                BorderThickness = 2,
                CornerRadius = new CornerRadius(10),
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                Icon = ImageSource.FromFile("minus.xml"),
                IconColor = accentGreen,
                PressedIconColor = Color.White,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            minusButton.SetBinding(SimpleButton.CommandProperty, "MinusButtonOnClickCommand");
            quantityGrid.Children.Add(minusButton, 1, 0);

            var plusButton = new SimpleButton
            {
                Margin = new Thickness(2, 0, 5, 0),
                HorizontalContentAlignment = TextAlignment.Center,
                BackgroundColor = Color.White,
                BorderColor = accentGreen,
                BorderThickness = 2,
                CornerRadius = new CornerRadius(10),
                FontSize = 15,
                HorizontalOptions = LayoutOptions.End,
                Icon = ImageSource.FromFile("plus.xml"),
                IconColor = accentGreen,
                PressedIconColor = Color.White,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            plusButton.SetBinding(SimpleButton.CommandProperty, "PlusButtonOnClickCommand");
            quantityGrid.Children.Add(plusButton, 2, 0);

            var saveGrid = new Grid();
            var saveButton = new SimpleButton
            {
                Margin = new Thickness(0),
                HorizontalContentAlignment = TextAlignment.Center,
                BackgroundColor = Color.White,
                BorderColor = accentGreen,
                BorderThickness = 2,
                CornerRadius = new CornerRadius(10),
                HorizontalOptions = LayoutOptions.End,
                Icon = ImageSource.FromFile("ok.xml"),
                IconColor = accentGreen,
                PressedIconColor = Color.White,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            saveButton.SetBinding(SimpleButton.CommandProperty, "SaveButtonOnClickCommand");
            saveGrid.Children.Add(saveButton);
            quantityGrid.Children.Add(saveGrid, 3, 0);

            itemLayout.Children.Add(quantityGrid);
            itemInnerGrid.Children.Add(itemLayout);
            itemGrid.Children.Add(itemInnerGrid, 0, 0);
            bodyLayout.Children.Add(itemGrid);

            // Prices
            var priceGrid = new Grid
            {
                Padding = new Thickness(0, 2, 0, 2),
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var purchaseCaptionLabel = new Label
            {
                Padding = new Thickness(10, 0, 0, 0),
                FontSize = 10,
                TextColor = captionGray
            };
            purchaseCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPagePurchaseLabelText"));
            priceGrid.Children.Add(purchaseCaptionLabel, 0, 0);

            var purchasePriceLabel = new Label
            {
                Padding = new Thickness(10, 0, 0, 0),
                TextColor = Color.Black
            };
            purchasePriceLabel.SetBinding(Label.TextProperty, "ItemPurchasePrice");
            priceGrid.Children.Add(purchasePriceLabel, 0, 1);

            var saleCaptionLabel = new Label
            {
                Padding = new Thickness(35, 0, 0, 0),
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = captionGray
            };
            saleCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageSaleLabelText"));
            priceGrid.Children.Add(saleCaptionLabel, 1, 0);

            var salePriceLabel = new Label
            {
                Padding = new Thickness(40, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            salePriceLabel.SetBinding(Label.TextProperty, "ItemSalePrice");
            priceGrid.Children.Add(salePriceLabel, 1, 1);

            var vatCaptionLabel = new Label
            {
                Padding = new Thickness(0, 0, 10, 0),
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = captionGray
            };
            vatCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageVatLabelText"));
            priceGrid.Children.Add(vatCaptionLabel, 2, 0);

            var vatLabel = new Label
            {
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            vatLabel.SetBinding(Label.TextProperty, "ItemVAT");
            priceGrid.Children.Add(vatLabel, 2, 1);

            bodyLayout.Children.Add(priceGrid);

            // Further details
            var detailsLayout = new StackLayout { Background = new SolidColorBrush(Color.White) };

            var expirationGrid = new Grid
            {
                Padding = new Thickness(0, 2, 0, 2),
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var expirationCaptionLabel = new Label
            {
                Padding = new Thickness(10, 0, 0, 0),
                FontSize = 10,
                TextColor = captionGray
            };
            expirationCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageExpirationDateLabelText"));
            expirationGrid.Children.Add(expirationCaptionLabel, 0, 0);

            var expirationDateLabel = new Label
            {
                Padding = new Thickness(10, 0, 0, 0),
                TextColor = Color.Black
            };
            expirationDateLabel.SetBinding(Label.TextProperty, "ItemExpirationDate");
            expirationGrid.Children.Add(expirationDateLabel, 0, 1);

            var lotCaptionLabel = new Label
            {
                FontSize = 10,
                TextColor = captionGray
            };
            lotCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageLotLabelText"));
            expirationGrid.Children.Add(lotCaptionLabel, 1, 0);

            var lotLabel = new Label { TextColor = Color.Black };
            lotLabel.SetBinding(Label.TextProperty, "ItemLot");
            expirationGrid.Children.Add(lotLabel, 1, 1);

            detailsLayout.Children.Add(expirationGrid);

            var stockGrid = new Grid
            {
                Padding = new Thickness(0, 2, 0, 2),
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var stockCaptionLabel = new Label
            {
                Padding = new Thickness(10, 0, 0, 0),
                FontSize = 10,
                TextColor = captionGray
            };
            stockCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageCountAndLocationLabelText"));
            stockGrid.Children.Add(stockCaptionLabel, 0, 0);

            var stockNoLabel = new Label
            {
                Padding = new Thickness(10, 0, 0, 0),
                FontSize = 14,
                TextColor = Color.Black
            };
            stockNoLabel.SetBinding(Label.TextProperty, "StockNo");
            stockGrid.Children.Add(stockNoLabel, 0, 1);

            var producerCaptionLabel = new Label
            {
                Padding = new Thickness(55, 0, 0, 0),
                FontSize = 10,
                TextColor = captionGray
            };
            producerCaptionLabel.SetBinding(Label.TextProperty, Translate("ItemDetailPageProducerLabelText"));
            stockGrid.Children.Add(producerCaptionLabel, 1, 0);

            var producerLabel = new Label
            {
                Padding = new Thickness(55, 0, 0, 0),
                FontSize = 13,
                TextColor = Color.Black
            };
            producerLabel.SetBinding(Label.TextProperty, "ItemProducer");
            stockGrid.Children.Add(producerLabel, 1, 1);

            detailsLayout.Children.Add(stockGrid);
            bodyLayout.Children.Add(detailsLayout);
            rootGrid.Children.Add(bodyLayout, 0, 1);

            // Busy overlay
            for (int row = 0; row < 3; row++)
            {
                var overlay = new BoxView
                {
                    Opacity = 0.7,
                    Color = overlayColor
                };
                overlay.SetBinding(VisualElement.IsVisibleProperty, "BoxViewSpinningIconVisibility");
                rootGrid.Children.Add(overlay, 0, row);
            }

            stackLayoutSpinningIcon.SetBinding(VisualElement.IsVisibleProperty, "BoxViewSpinningIconVisibility");
            stackLayoutSpinningIcon.Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.Azure
            });
            rootGrid.Children.Add(stackLayoutSpinningIcon, 0, 1);

            Content = rootGrid;
        }
    }
}
