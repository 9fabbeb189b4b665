/*
 * Modal page that collects a task's subject, deadline, respondent and comment, validates them and
 * submits a new task through the data service. The employee list is cached statically across page
 * instances until Clear resets it, and OnAppearing loads it when missing before filling the
 * respondent picker. A successful create broadcasts the returned item and closes the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using AlleTia.Tasks.Models;
using AlleTia.Tasks.Services;
using AlleTia.Tasks.Statics;

namespace AlleTia.Tasks.Pages.Tasks
{
	public partial class TaskCreate : ContentPage
	{
		/// <summary>
		/// Shared by every page instance; picker indices are used directly as indices into this
		/// array.
		/// </summary>
		static Employee[] s_Employees;
		static public void Clear()
		{
			s_Employees = null;
		}
		
		IDataService m_DataClient;
		public TaskCreate()
		{
			InitializeComponent();

			m_DataClient = DependencyService.Get<IDataService>();

			editorDeadline.MinimumDate = DateTime.Today; 
			editorDeadline.MaximumDate = DateTime.Today.AddYears(1);
		}

		protected override async void OnAppearing()
		{
			if(s_Employees == null)
			{
				await LoadData();
			}

			// Picker entries follow the array order, so SelectedIndex maps back to the matching
			// employee.
			editorRespondent.Items.AddRange(s_Employees.Select(i => i.FIO));
			
			base.OnAppearing ();
		}

		async Task LoadData()
		{
			s_Employees = await m_DataClient.GetEmployeesAsync();
		}
				
		async void CreateButton_Clicked(object sender, System.EventArgs e)
		{
			bool res = true;
			res &= !editorSubject.Text.IsEmpty();
			res &= editorRespondent.SelectedIndex >= 0;
			res &= editorDeadline.Date >= editorDeadline.MinimumDate && editorDeadline.Date <= editorDeadline.MaximumDate;

			// Combines the picked day with the picked time, e.g. a date at midnight plus 14:30
			// gives that day at 14:30.
			DateTime deadline = editorDeadline.Date.Add(editorTimeline.Time);

			// The deadline is checked first, so a past deadline reports that error even when
			// required fields are also empty.
			if(deadline > DateTime.Now)
			{
				if(res)
				{
					TaskNew task = new TaskNew()
						{
							Subject = editorSubject.Text,
							Deadline = deadline,
							Respondent = s_Employees[editorRespondent.SelectedIndex].ID,
							Description = editorComment.Text
						};

					TaskItem created = await m_DataClient.CreateTaskAsync(task);
					if(created != null)
					{
						// Subscribers to TASK_NEW get the created item before the page is popped.
						MessagingCenter.Send<TaskItem> (created, MessagingServiceConstants.TASK_NEW);						
						await Navigation.PopModalAsync();
					}
					else
					{
						await DisplayAlert("Ошибка", "Не удалось создать задачу.", "ОК");
					}
				}
				else
				{
					await DisplayAlert("Ошибка", "Не заполнены обязательные поля.", "ОК");
				}
			}
			else
			{
				await DisplayAlert ("Ошибка", "Крайний срок не может быть раньше текущего времени.", "ОК");
			}
		}
		
		async void CancelButton_Clicked(object sender, System.EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
	}
}
