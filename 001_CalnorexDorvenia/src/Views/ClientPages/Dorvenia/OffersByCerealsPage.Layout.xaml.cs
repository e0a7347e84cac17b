/*
 * Builds the offers page in code, with templates picked per item kind.
 */
using Calnorex.Dorvenia.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
	public partial class OffersByCerealsPage : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// iOS lists only group headers in a scrolling stack, while Android uses a grouped
		/// CollectionView.
		/// </summary>
		private void InitializeComponent()
		{
			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("ContentPage", this);
			if (StyleId == null)
				StyleId = "ContentPage";
			ContentPage = this;

			var resources = new ResourceDictionary();
			Resources = resources;

			var offerGroupHeaderTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var emptyLabel = new Label();
				Grid.SetRow(emptyLabel, 0);
				var dateLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				dateLabel.SetBinding(Label.TextProperty, new Binding("ValueText", stringFormat: "du {0:d}"));
				dateLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var descriptionLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 0)
				};
				descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
				descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				var longDescriptionLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 4)
				};
				longDescriptionLabel.SetBinding(Label.TextProperty, new Binding("LongDescription"));
				longDescriptionLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(longDescriptionLabel, 2);
				grid.Children.Add(emptyLabel);
				grid.Children.Add(dateLabel);
				grid.Children.Add(descriptionLabel);
				grid.Children.Add(longDescriptionLabel);
				return grid;
			});
			resources.Add("offerGroupHeaderTemplate", offerGroupHeaderTemplate);

			var contractGroupHeaderTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var nameLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var valueLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 0)
				};
				valueLabel.SetBinding(Label.TextProperty, new Binding("ValueCN", stringFormat: "{0}"));
				valueLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				var secondNameLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 4)
				};
				secondNameLabel.SetBinding(Label.TextProperty, new Binding("Name2", stringFormat: "{0}"));
				secondNameLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(secondNameLabel, 2);
				grid.Children.Add(nameLabel);
				grid.Children.Add(valueLabel);
				grid.Children.Add(secondNameLabel);
				return grid;
			});
			resources.Add("contractGroupHeaderTemplate", contractGroupHeaderTemplate);

			var opeTermeGroupHeaderTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var typeLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				typeLabel.SetBinding(Label.TextProperty, new Binding("OpeType"));
				typeLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var cerealLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 0)
				};
				cerealLabel.SetBinding(Label.TextProperty, new Binding("CerealInputLabel", stringFormat: "{0}"));
				cerealLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				var depotLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 4)
				};
				depotLabel.SetBinding(Label.TextProperty, new Binding("DepotLabel", stringFormat: "{0}"));
				depotLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(depotLabel, 2);
				grid.Children.Add(typeLabel);
				grid.Children.Add(cerealLabel);
				grid.Children.Add(depotLabel);
				return grid;
			});
			resources.Add("opeTermeGroupHeaderTemplate", opeTermeGroupHeaderTemplate);

			var depotGroupHeaderTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var nameLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var depotLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 0)
				};
				depotLabel.SetBinding(Label.TextProperty, new Binding("DepotLabel", stringFormat: "{0}"));
				depotLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(depotLabel, 2);
				grid.Children.Add(nameLabel);
				grid.Children.Add(depotLabel);
				return grid;
			});
			resources.Add("depotGroupHeaderTemplate", depotGroupHeaderTemplate);

			var offerTemplate = new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					Margin = new Thickness(10, -14, 0, 0),
					TextColor = Color.White,
					Padding = new Thickness(0, 9),
					FontAttributes = FontAttributes.Bold
				};
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				nameLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetColumn(nameLabel, 0);
				var chevronDown = new Image
				{
					Source = "icon_chevron_down.png",
					HeightRequest = 15,
					Margin = new Thickness(0, 0, 10, 0)
				};
				chevronDown.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGroupCollapsed"));
				Grid.SetColumn(chevronDown, 1);
				var chevronUp = new Image
				{
					Source = "icon_chevron_up.png",
					HeightRequest = 15,
					Margin = new Thickness(0, 0, 10, 0)
				};
				chevronUp.Triggers.Add(new DataTrigger(typeof(Image))
				{
					Binding = new Binding("IsGroupCollapsed"),
					Value = true,
					Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
				});
				Grid.SetColumn(chevronUp, 1);
				var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
				headerLayout.Children.Add(nameLabel);
				headerLayout.Children.Add(chevronDown);
				headerLayout.Children.Add(chevronUp);
				Grid.SetRow(headerLayout, 0);
				var grid = new Grid();
				grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));
				grid.Children.Add(headerLayout);
				return grid;
			});
			resources.Add("offerTemplate", offerTemplate);

			var contractTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var contractNumberLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				contractNumberLabel.SetBinding(Label.TextProperty, new Binding("NumContrat"));
				contractNumberLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var dateLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 0)
				};
				dateLabel.SetBinding(Label.TextProperty, new Binding("DateVal"));
				dateLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				var codeLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 4)
				};
				codeLabel.SetBinding(Label.TextProperty, new Binding("DorveniaCode"));
				codeLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(codeLabel, 2);
				grid.Children.Add(contractNumberLabel);
				grid.Children.Add(dateLabel);
				grid.Children.Add(codeLabel);
				return grid;
			});
			resources.Add("contractTemplate", contractTemplate);

			var opeTermeTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var emptyLabel = new Label();
				Grid.SetRow(emptyLabel, 0);
				var startDateLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				startDateLabel.SetBinding(Label.TextProperty, new Binding("OpeStartDate", stringFormat: "{0:d}"));
				startDateLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var cerealTypeLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 0)
				};
				cerealTypeLabel.SetBinding(Label.TextProperty, new Binding("Cereal.TypeLabel"));
				cerealTypeLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				var depotLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 4)
				};
				depotLabel.SetBinding(Label.TextProperty, new Binding("Depot1Label"));
				depotLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(depotLabel, 2);
				grid.Children.Add(emptyLabel);
				grid.Children.Add(startDateLabel);
				grid.Children.Add(cerealTypeLabel);
				grid.Children.Add(depotLabel);
				return grid;
			});
			resources.Add("opeTermeTemplate", opeTermeTemplate);

			var depotTemplate = new DataTemplate(() =>
			{
				var grid = new Grid();
				VisualStateManager.SetVisualStateGroups(grid, CreatePressedStates());
				var depotLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 4, 0, 9),
					TextColor = Color.White
				};
				depotLabel.SetBinding(Label.TextProperty, new Binding("DepotLabel"));
				depotLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
				var longDescriptionLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(10, 0, 0, 4)
				};
				longDescriptionLabel.SetBinding(Label.TextProperty, new Binding("LongDescription"));
				longDescriptionLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
				Grid.SetRow(longDescriptionLabel, 2);
				grid.Children.Add(depotLabel);
				grid.Children.Add(longDescriptionLabel);
				return grid;
			});
			resources.Add("depotTemplate", depotTemplate);

			var dataTemplateSelector = new OfferDataTemplateSelector
			{
				ContractTemplate = contractTemplate,
				DepotTemplate = depotTemplate,
				OfferTemplate = new DataTemplate(CreateOfferItemView),
				OpeTermeTemplate = opeTermeTemplate
			};
			resources.Add("DataTemplateSelector", dataTemplateSelector);

			var groupHeaderDataTemplateSelector = new OfferGroupHeaderDataTemplateSelector
			{
				ContractTemplate = contractGroupHeaderTemplate,
				DepotTemplate = depotGroupHeaderTemplate,
				OfferTemplate = new DataTemplate(LoadGroupHeaderTemplate),
				OpeTermeTemplate = opeTermeGroupHeaderTemplate
			};
			resources.Add("GroupHeaderDataTemplateSelector", groupHeaderDataTemplateSelector);

			NavigationPage.SetTitleView(this, new TitleView());

			var offersLayout = new StackLayout();
			offersLayout.SetDynamicResource(BindableLayout.ItemTemplateSelectorProperty, "GroupHeaderDataTemplateSelector");
			offersLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Offers"));
			var scrollView = new ScrollView { Content = offersLayout };
			var iosView = new On { Platform = new[] { Device.iOS }, Value = scrollView };

			var collectionView = new CollectionView
			{
				GroupHeaderTemplate = groupHeaderDataTemplateSelector,
				IsGrouped = true,
				ItemTemplate = dataTemplateSelector
			};
			collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Offers"));
			var androidView = new On { Platform = new[] { Device.Android }, Value = collectionView };

			var platformView = new OnPlatform<View>();
			platformView.Platforms.Add(iosView);
			platformView.Platforms.Add(androidView);

			var contentLayout = new StackLayout();
			contentLayout.Children.Add(platformView);

			var loadingView = new LoadingView();
			loadingView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));

			var rootGrid = new Grid();
			rootGrid.Children.Add(contentLayout);
			rootGrid.Children.Add(loadingView);
			Content = rootGrid;

			VisualStateGroupList CreatePressedStates()
			{
				return new VisualStateGroupList
				{
					new VisualStateGroup
					{
						States =
						{
							new VisualState { Name = "Normal" },
							new VisualState
							{
								Name = "Pressed",
								Setters = { new Setter { Property = VisualElement.ScaleProperty, Value = 0.9d } }
							}
						}
					}
				};
			}
		}
	}
}
