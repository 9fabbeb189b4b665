/*
 * Abstract menu page base bound to RootViewModel; adds nothing itself.
 */
using AlleTia.Tasks.Pages.Base;
using AlleTia.Tasks.ViewModels;

namespace AlleTia.Tasks.Pages
{
	public abstract class MenuPageXaml : ModelBoundContentPage<RootViewModel>
	{
		protected MenuPageXaml()
		{
		}
	}
}
