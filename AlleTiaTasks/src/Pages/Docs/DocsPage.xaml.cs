/*
 * A base page for document lists. On appearance with an authenticated view model, it shows the
 * content, adds a platform-specific add control and a search toolbar item, and loads data once.
 * Tapping an item pushes a detail page for it. The search toggle opens a panel, and closing it
 * passes the trimmed text to the view model's Find. Adding a document goes through the overridable
 * CreateDoc, which does nothing here. Dispose releases the view model and clears the binding
 * context.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using AlleTia.Tasks.Views;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Statics;

namespace AlleTia.Tasks.Pages.Docs
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public abstract partial class DocsPage : DocsPageXaml, IDisposable
	{
        public DocsPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on every appearance, so toolbar items are cleared and rebuilt each time and the
		/// floating button is added only while the layout has none; data loads only once, until the
		/// view model reports it is initialized.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

            if(ViewModel.IsAuthenticated)
			{
				Content.IsVisible = true;
				ToolbarItems.Clear();

				if(ViewModel.AddVisible)
				{
					if(Device.RuntimePlatform.Equals("iOS", StringComparison.CurrentCultureIgnoreCase))
					{
						ToolbarItems.Add(new ToolbarItem("Add", "add_ios_gray", async() => 
						{
							await CreateDoc();
						}));
					}
					else if(Device.RuntimePlatform.Equals("Android", StringComparison.CurrentCultureIgnoreCase) && !mainLayout.Children.OfType<FloatingActionButtonView>().Any())
					{
						FloatingActionButtonView btn = new FloatingActionButtonView()
						{
							ImageName = "fab_add.png",
							ColorNormal = Palette._001,
							ColorPressed = Palette._002,
							ColorRipple = Palette._001,
							Clicked = AddButton_Clicked
						};
						AbsoluteLayout.SetLayoutFlags(btn, AbsoluteLayoutFlags.PositionProportional);
						// Proportional position (1,1) pins the button's bottom-right corner to the
						// layout's bottom-right, at its natural size.
						AbsoluteLayout.SetLayoutBounds(btn, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

						mainLayout.Children.Add(btn);
					}
				}

				ToolbarItems.Add(new ToolbarItem("Поиск", "find.png", () =>
				{
					OnFind();
				}));

				if(!ViewModel.IsInitialized)
				{
					await ViewModel.InitDataCommand();
				}
			}
		}

		protected virtual async System.Threading.Tasks.Task CreateDoc()
        {
		}


		async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var item = (DocItem)e.Item;

			await Navigation.PushAsync(new DocDetailPage(item));
		}

		async void AddButton_Clicked(object sender, EventArgs e)
		{
			await CreateDoc();
		}

		async void OnFind()
		{
			// The panel's current visibility picks the action: visible means close and search,
			// hidden means open and focus the editor.
			var visible = panelFind.IsVisible;

			panelFind.IsVisible = !visible;

			if(visible)
			{
				// Null text becomes an empty string, so Find never gets null; the editor is
				// cleared before the awaited search.
				var text = (editorFind.Text ?? string.Empty).Trim();

				editorFind.Text = null;
				editorFind.Unfocus();

				await ViewModel.Find(text);
			}
			else
			{
				editorFind.Focus();
			}
		}

		public virtual void Dispose()
		{
			ViewModel.Dispose();

			BindingContext = null;
		}
	}
}
