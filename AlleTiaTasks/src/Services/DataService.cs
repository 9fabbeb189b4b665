/*
 * Client for the task server's mobile API, registered with the Xamarin.Forms DependencyService so
 * view models can resolve it as IDataService. Each method builds a relative address and, for most,
 * an anonymous payload object, then posts it through NetExtention.PostJson and reads the reply
 * with ReceiveJson. Exceptions raised by the request are not rethrown. An HttpRequestException
 * shows a fixed "task server unavailable" alert, while any other exception shows its own message.
 * The alert is awaited before a fallback is returned: an empty array for lists, false for commands
 * and null for single objects, so callers must check for these.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Services;
using AlleTia.Tasks.ViewModels;
using System.Collections.Generic;
using Plugin.Connectivity;
using AlleTia.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(AlleTia.Tasks.Services.DataService))]

namespace AlleTia.Tasks.Services
{
    /// <summary>
    /// Holds no fields, so calls share no state and may be made in any order.
    /// </summary>
    public class DataService : IDataService
    {

        // Список задач
        public async Task<IEnumerable<TaskItem>> GetTasksAsync(Status state)
        {
            try
            {
                // All four list kinds share this base path; the status only picks the suffix.
                var address = "api/mobile/task";

                // A Status outside the four cases leaves the address as "api/mobile/task" with no
                // suffix; Status.Approving, for example, gives "api/mobile/task/approve".
                switch (state)
                {
                    // Новые задачи - для меня
                    case Status.Idle:
                        address += "/new";
                        break;

                    // Мои в работе
                    case Status.Doing:
                        address += "/doing";
                        break;

                    // Задачи, поставленные мною
                    case Status.Control:
                        address += "/control";
                        break;

                    // Задачи ожидающие согласования на текущий день
                    case Status.Approving:
                        address += "/approve";
                        break;
                }

                // Deserialized as an array but held as IEnumerable, so the null check below can
                // substitute an empty list of the same interface type.
                IEnumerable<TaskItem> tasks = await NetExtention.PostJson(address).ReceiveJson<TaskItem[]>();
                // A null reply becomes an empty list, so callers can enumerate the result without
                // a null check.
                return await Task.FromResult((tasks != null) ? tasks : new List<TaskItem>(0));
            }
            catch (HttpRequestException)
            {
                // Transport failures get a fixed message, and the second argument names the
                // calling method.
                await App.ShowErrorAlert("Сервер задач недоступен.", "GetTasksAsync");
                // An empty array, not null, lets InitData and RefreshData in the view models still
                // build or fill a collection after a failure.
                return await Task.FromResult(new TaskItem[0]);
            }
            catch (Exception ex)
            {
                // Any other exception type ends here and its own message is shown.
                await App.ShowErrorAlert(ex.Message, "GetTasksAsync");
                return await Task.FromResult(new TaskItem[0]);
            }
        }

        // Детали задачи
        public async Task<TaskDetail> GetDetailAsync(TaskItem task, Status status)
        {
            // task is dereferenced before the try, so a null task throws NullReferenceException
            // straight to the caller with no alert; status travels as its integer value.
            var filter = new { TaskID = task.ID, Status = (int)status };
            try
            {
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/task/detail", filter).ReceiveJson<TaskDetail>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "GetDetailAsync");
                // Null here means failure, and callers must check it before reading the detail.
                return await Task.FromResult<TaskDetail>(null);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "GetDetailAsync");
                return await Task.FromResult<TaskDetail>(null);
            }
        }

        // Новый комментарий
        public async Task<bool> SendCommentAsync(TaskItem task, string comment, bool simple)
        {
            // Both endpoints get the same payload; only the path differs.
            var data = new { TaskID = task.ID, Comment = comment };
            // simple = true posts to "api/mobile/task/comment", and false posts to
            // "api/mobile/task/resolution"; the server's bool reply is returned unchanged.
            try
            {
                // Добавить комментарий
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/task/" + (simple ? "comment" : "resolution"), data)
                        .ReceiveJson<bool>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "SendCommentAsync");
                // false stands for both a failed request and a server refusal, so callers cannot
                // tell them apart.
                return await Task.FromResult(false);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "SendCommentAsync");
                return await Task.FromResult(false);
            }
        }

        // Сменить состояние
        public async Task<bool> ChangeStateAsync(TaskItem task, TaskState state)
        {
            // TaskState is sent as its integer value, so reordering the enum's members changes
            // what is sent.
            var data = new { TaskID = task.ID, State = (int)state };
            try
            {
                // Сменить состояние
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/task/state", data).ReceiveJson<bool>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "ChangeStateAsync");
                return await Task.FromResult(false);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "ChangeStateAsync");
                return await Task.FromResult(false);
            }
        }

        // Список доступных сотрудников
        public async Task<Employee[]> GetEmployeesAsync()
        {
            // Sends no body and uses the employee path outside api/mobile; unlike GetTasksAsync, a
            // null reply is passed on as null.
            try
            {
                return await Task.FromResult(
                    await NetExtention.PostJson("api/employee/getlistothers")
                        .ReceiveJson<Employee[]>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "GetEmployeesAsync");
                return await Task.FromResult(new Employee[0]);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "GetEmployeesAsync");
                return await Task.FromResult(new Employee[0]);
            }
        }

        // Новая задача
        public async Task<TaskItem> CreateTaskAsync(TaskNew task)
        {
            // Only these four TaskNew fields are copied into the payload; any other TaskNew
            // members are not sent.
            var data = new { Subject = task.Subject, Deadline = task.Deadline, Respondent = task.Respondent, Description = task.Description };
            try
            {
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/task/create", data)
                        .ReceiveJson<TaskItem>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "CreateTaskAsync");
                // Null signals failure; on success the created TaskItem comes back from the
                // server.
                return await Task.FromResult<TaskItem>(null);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "CreateTaskAsync");
                return await Task.FromResult<TaskItem>(null);
            }
        }

        // Загрузить файл

        public async Task<byte[]> GetFileContentAsync(Guid fileID)
        {
            // The key is the lower-case docId, unlike DocID in ProcessDocumentAsync.
            var data = new { docId = fileID };
            try
            {
                // The file content is deserialized straight into a byte array.
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/file/load", data)
                        .ReceiveJson<byte[]>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "GetFileContentAsync");
                // Null is returned on failure, not an empty array, so an empty file and a failed
                // download stay distinguishable.
                return await Task.FromResult<byte[]>(null);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "GetFileContentAsync");
                return await Task.FromResult<byte[]>(null);
            }
        }

        // Согласовать документ
        public async Task<bool> ProcessDocumentAsync(TaskItem task, bool accept = true)
        {
            // The task's ID is sent under the name DocID; accept defaults to true, so a call
            // without it approves the document.
            var data = new { DocID = task.ID, Accept = accept };
            try
            {
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/task/solved", data)
                        .ReceiveJson<bool>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "ProcessDocumentAsync");
                return await Task.FromResult(false);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "ProcessDocumentAsync");
                return await Task.FromResult(false);
            }
        }

        // Список документов, назначенных текущему пользователю (на согласование)
        public async Task<IEnumerable<DocItem>> GetDocsAsync(string filter = null)
        {
            // filter defaults to null and is sent as the Filter member either way.
            var data = new { Filter = filter };
            try
            {
                IEnumerable<DocItem> docs = await NetExtention.PostJson("api/mobile/docs/mine", data).ReceiveJson<DocItem[]>();
                // A null reply becomes an empty list, as in GetTasksAsync.
                return await Task.FromResult((docs != null) ? docs : new List<DocItem>(0));
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "GetDocsAsync");
                return await Task.FromResult(new DocItem[0]);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "GetDocsAsync");
                return await Task.FromResult(new DocItem[0]);
            }
        }

        // Детали документа
        public async Task<DocDetail> GetDocDetailAsync(Guid docID)
        {
            // Uses the same lower-case docId key as GetFileContentAsync.
            var data = new { docId = docID };
            try
            {
                return await Task.FromResult(
                    await NetExtention.PostJson("api/mobile/docs/detail", data).ReceiveJson<DocDetail>());
            }
            catch (HttpRequestException)
            {
                await App.ShowErrorAlert("Сервер задач недоступен.", "GetDocDetailAsync");
                // Null signals failure, so callers must check it before showing details.
                return await Task.FromResult<DocDetail>(null);
            }
            catch (Exception ex)
            {
                await App.ShowErrorAlert(ex.Message, "GetDocDetailAsync");
                return await Task.FromResult<DocDetail>(null);
            }
        }
    }
}
