// Stand-in for the task and document approval server, which can't be had here: a small working
// replacement of the endpoints the app calls. Its data is read at start from seed.json beside it and
// kept in memory while it runs; the session is ASP.NET Core's, in the cookie ".AspNetCore.Session".
// Its server information grants no licensed module.
using System.Text.Json;

public static class TaskServer
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddDistributedMemoryCache();
        builder.Services.AddSession();
        var app = builder.Build();
        app.UseSession();

        var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), new JsonSerializerOptions { IncludeFields = true });
        string Fio(string login) => data.Users.First(u => u.Login == login).FIO;
        object Item(TaskRecord t) => new { t.ID, t.Number, t.Subject, t.Deadline, t.State };
        object Files(List<Guid> ids) => data.Files.Where(f => ids.Contains(f.ID)).Select(f => new { f.ID, f.FileName, f.Comment }).ToList();
        string Text(string text, List<string> comments) => string.Join("\n", comments.Prepend(text));
        Step Pending(Doc doc, User user) => doc.Steps.FirstOrDefault(s => s.User == user.Login && s.Result == null);
        List<TaskRecord> Mine(User user) => data.Tasks.Where(t => t.Respondent == user.Login || t.Initiator == user.Login).ToList();

        // Every endpoint but login and isauth needs a live session.
        void Api<T>(string path, Func<User, T, object> handler) => app.MapPost(path, async (HttpContext context) =>
        {
            var user = data.Users.FirstOrDefault(u => u.Login == context.Session.GetString("user"));
            if (user == null)
                return Results.Text("Сессия завершена. Войдите снова.", statusCode: 401);
            var body = context.Request.HasJsonContentType() ? await context.Request.ReadFromJsonAsync<T>() : default;
            lock (data)
                return handler(user, body) is { } result ? Results.Json(result) : Results.NotFound();
        });

        app.MapPost("api/auth/login", (HttpContext context, Login login) =>
        {
            var user = data.Users.FirstOrDefault(u => u.Login == login.Username && u.Password == login.Password);
            if (user == null)
                return Results.Text("Неверное имя пользователя или пароль.", statusCode: 401);
            context.Session.SetString("user", user.Login);
            return Results.Json(new { Server = "Сервер задач", User = user.FIO, Modules = new string[0] });
        });
        app.MapPost("api/auth/isauth", (HttpContext context) => new { Result = context.Session.GetString("user") != null });
        app.MapPost("api/auth/logout", (HttpContext context) =>
        {
            var live = context.Session.GetString("user") != null;
            context.Session.Clear();
            return live ? Results.Json(true) : Results.Text("Сессия завершена. Войдите снова.", statusCode: 401);
        });

        Api<object>("api/mobile/task/new", (user, _) => data.Tasks.Where(t => t.Respondent == user.Login && t.State == 2).OrderBy(t => t.Deadline).Select(Item));
        Api<object>("api/mobile/task/doing", (user, _) => data.Tasks.Where(t => t.Respondent == user.Login && (t.State == 4 || t.State == 8)).OrderBy(t => t.Deadline).Select(Item));
        Api<object>("api/mobile/task/control", (user, _) => data.Tasks.Where(t => t.Initiator == user.Login && t.State != 32 && t.State != 64).OrderBy(t => t.Deadline).Select(Item));
        Api<object>("api/mobile/task/approve", (user, _) => data.Docs.Where(d => Pending(d, user) != null)
            .Select(d => new { d.ID, d.Number, d.Subject, Deadline = d.Date, State = 2 }));

        Api<TaskRef>("api/mobile/task/detail", (user, request) =>
        {
            if (request.Status == 3)
                return data.Docs.Where(d => d.ID == request.TaskID).Select(d => new
                {
                    Supervisor = Fio(d.Author), Description = Text(d.Subject, d.Comments), Pending(d, user)?.Action, Files = Files(d.Files),
                }).FirstOrDefault();
            return Mine(user).Where(t => t.ID == request.TaskID).Select(t => new
            {
                Supervisor = Fio(request.Status == 2 ? t.Respondent : t.Initiator), Description = Text(t.Description, t.Comments), Action = "", Files = Files(t.Files),
            }).FirstOrDefault();
        });
        Func<User, Note, object> comment = (user, request) =>
        {
            var comments = Mine(user).FirstOrDefault(t => t.ID == request.TaskID)?.Comments ?? data.Docs.FirstOrDefault(d => d.ID == request.TaskID)?.Comments;
            comments?.Add(user.FIO + ": " + request.Comment);
            return comments != null;
        };
        Api("api/mobile/task/comment", comment);
        Api("api/mobile/task/resolution", comment);
        Api<StateChange>("api/mobile/task/state", (user, request) =>
        {
            var task = Mine(user).FirstOrDefault(t => t.ID == request.TaskID);
            if (task != null)
                task.State = request.State;
            return task != null;
        });

        Api<object>("api/employee/getlistothers", (user, _) => data.Users.Where(u => u != user).Select(u => new { u.ID, u.FIO }));
        Api<NewTask>("api/mobile/task/create", (user, request) =>
        {
            var task = new TaskRecord
            {
                ID = Guid.NewGuid(), Number = "З-" + (data.Tasks.Max(t => int.Parse(t.Number[2..])) + 1).ToString("000"),
                Subject = request.Subject, Deadline = request.Deadline, State = 2, Initiator = user.Login,
                Respondent = data.Users.First(u => u.ID == request.Respondent).Login, Description = request.Description ?? "",
            };
            data.Tasks.Add(task);
            return Item(task);
        });
        Api<FileRef>("api/mobile/file/load", (user, request) =>
            data.Files.Where(f => f.ID == request.DocId).Select(f => System.Text.Encoding.UTF8.GetBytes(f.Content)).FirstOrDefault());
        Api<Solve>("api/mobile/task/solved", (user, request) =>
        {
            var step = data.Docs.Where(d => d.ID == request.DocID).Select(d => Pending(d, user)).FirstOrDefault();
            if (step != null)
                step.Result = request.Accept ? "approved" : "rejected";
            return step != null;
        });

        Api<DocsFilter>("api/mobile/docs/mine", (user, request) => data.Docs
            .Where(d => d.Steps.Any(s => s.User == user.Login))
            .Where(d => string.IsNullOrEmpty(request?.Filter) || d.Number.Contains(request.Filter, StringComparison.OrdinalIgnoreCase) || d.Subject.Contains(request.Filter, StringComparison.OrdinalIgnoreCase))
            .Select(d => new { d.ID, d.Number, d.Date, d.Subject, d.State }));
        Api<FileRef>("api/mobile/docs/detail", (user, request) => data.Docs.Where(d => d.ID == request.DocId && d.Steps.Any(s => s.User == user.Login))
            .Select(d => new { d.StateName, d.Side, d.Summa, Files = Files(d.Files) }).FirstOrDefault());
        return app;
    }
}

public record Login(string Username, string Password);
public record TaskRef(Guid TaskID, int Status);
public record Note(Guid TaskID, string Comment);
public record StateChange(Guid TaskID, int State);
public record NewTask(string Subject, DateTime Deadline, Guid Respondent, string Description);
public record FileRef(Guid DocId);
public record Solve(Guid DocID, bool Accept);
public record DocsFilter(string Filter);

public class Data { public List<User> Users; public List<TaskRecord> Tasks; public List<Doc> Docs; public List<FileRecord> Files; }
public class User { public Guid ID; public string Login, Password, FIO; }
public class TaskRecord
{
    public Guid ID; public string Number, Subject, Initiator, Respondent, Description; public DateTime? Deadline; public int State;
    public List<string> Comments = new(); public List<Guid> Files = new();
}
public class Doc
{
    public Guid ID; public string Number, Subject, StateName, Side, Author; public DateTime? Date; public int State; public double? Summa;
    public List<Step> Steps = new(); public List<string> Comments = new(); public List<Guid> Files = new();
}
public class Step { public string User, Action, Result; }
public class FileRecord { public Guid ID; public string FileName, Comment, Content; }
