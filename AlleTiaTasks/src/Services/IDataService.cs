/*
 * Declares the data operations the app uses for tasks, employees, files and documents. Its enums
 * pick which task list to fetch and which state a task moves to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlleTia.Tasks.Models;

namespace AlleTia.Tasks.Services
{
    public enum Status { Idle, Doing, Control, Approving }
    /// <summary>
    /// The values are distinct powers of two from 1 to 64, so each state sits in its own bit.
    /// </summary>
    public enum TaskState { Draft = 1, Idle = 2, Accepted = 4, Processing = 8, Done = 16, Closed = 32, Canceled = 64}

    public interface IDataService
    {
        Task<IEnumerable<TaskItem>> GetTasksAsync(Status state);
        Task<TaskDetail> GetDetailAsync(TaskItem task, Status status);
        Task<bool> SendCommentAsync(TaskItem task, string comment, bool simple);
        Task<bool> ChangeStateAsync(TaskItem task, TaskState state);

        Task<Employee[]> GetEmployeesAsync();
        Task<TaskItem> CreateTaskAsync(TaskNew task);
        Task<byte[]> GetFileContentAsync(Guid fileID);
        Task<bool> ProcessDocumentAsync(TaskItem task, bool accept = true);

        Task<IEnumerable<DocItem>> GetDocsAsync(string filter = null);
        Task<DocDetail> GetDocDetailAsync(Guid docID);
    }
}
