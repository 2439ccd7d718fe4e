// Stand-in for Visual Studio, which can't run here. It does only Visual Studio's part: it reads the
// extension's built .vsextension files, creates the extension and its command set through the
// SDK's public API, runs the Tools-menu command over JSON-RPC as Visual Studio does, and serves the
// brokered services that the command asks for (prompts, the dialog and the workspace query).
using System.Collections;
using System.Globalization;
using System.IO.Pipelines;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.ServiceHub.Framework;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Extensibility;
using Microsoft.VisualStudio.Extensibility.UI;
using Microsoft.VisualStudio.ProjectSystem.Query.Remoting;
using Microsoft.VisualStudio.RpcContracts.Commands;
using Microsoft.VisualStudio.RpcContracts.Notifications;
using Microsoft.VisualStudio.RpcContracts.RemoteUI;
using Nerdbank.Streams;

namespace VisualStudioHost;

/// <summary>
/// Start: <c>dotnet run --project stubs/VisualStudioHost -- [path/to/App.csproj]</c>. The argument
/// is the project selected in the solution explorer; without it no project is open.
/// </summary>
public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        string extensionDirectory = typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(o => o.Key == "ExtensionDirectory").Value!;
        JsonNode manifest = JsonNode.Parse(File.ReadAllText(Path.Combine(extensionDirectory, ".vsextension", "extension.json")))!;
        JsonNode strings = JsonNode.Parse(File.ReadAllText(Path.Combine(extensionDirectory, ".vsextension", "string-resources.json")))!;
        JsonNode commandSetEntry = manifest["commandSets"]![0]!;
        JsonNode command = commandSetEntry["commands"]![0]!;
        string displayName = Regex.Replace((string)command["displayName"]!, "^%(.+)%$", m => (string)strings[m.Groups[1].Value]!);
        Console.WriteLine($"Tools > {displayName}");

        // The entry class is internal, so it is created through reflection.
        JsonNode entryPoint = manifest["services"]![0]!["entryPoint"]!;
        Assembly assembly = Assembly.Load(Path.GetFileNameWithoutExtension((string)entryPoint["assemblyPath"]!));
        var extension = (ExtensionCore)Activator.CreateInstance(assembly.GetType((string)entryPoint["fullClassName"]!)!, nonPublic: true)!;
        var moniker = new ServiceMoniker((string)commandSetEntry["serviceMoniker"]!["name"]!, new Version((string)commandSetEntry["serviceMoniker"]!["version"]!));

        // The extension's per-call context only exists for calls that arrive over JSON-RPC.
        var (extensionPipe, visualStudioPipe) = FullDuplexStream.CreatePipePair();
        var connection = extension.GetServiceDescriptor(moniker).ConstructRpcConnection(extensionPipe);
        var options = new ServiceActivationOptions
        {
            ClientRpcTarget = connection.ConstructRpcClient<IUpdateReceiver>(),
            ClientCulture = CultureInfo.CurrentCulture,
            ClientUICulture = CultureInfo.CurrentUICulture,
        };
        var broker = new ServiceBroker(args.Length > 0 ? Path.GetFullPath(args[0]) : null);
        object commandSet = await extension.CreateAsync(new ServiceCollection().BuildServiceProvider(), moniker, options, broker, null, CancellationToken.None);
        connection.AddLocalRpcTarget(commandSet);
        connection.StartListening();

        var provider = VisualStudioServices.VS2022.CommandSetProviderServiceTemplateV1.WithServiceMoniker(moniker)
            .ConstructRpc<ICommandSetProvider>(new UpdateReceiver(), visualStudioPipe);
        await provider.ActivateCommandSetAsync(new Update(Array.Empty<PropertyUpdate>()), CancellationToken.None);
        await provider.ExecuteCommandAsync((string)command["name"]!, new Dictionary<string, object>(), CancellationToken.None);
        return 0;
    }

    private class UpdateReceiver : IUpdateReceiver
    {
        public Task UpdateAsync(Update update, CancellationToken cancellationToken) => Task.CompletedTask;
    }

    /// <summary>Serves the prompt and workspace services by name; any other service is answered with null.</summary>
    private class ServiceBroker(string? projectPath) : IServiceBroker
    {
        public event EventHandler<BrokeredServicesChangedEventArgs>? AvailabilityChanged { add { } remove { } }

        public ValueTask<T?> GetProxyAsync<T>(ServiceRpcDescriptor serviceDescriptor, ServiceActivationOptions options = default, CancellationToken cancellationToken = default)
            where T : class
        {
            object? service = serviceDescriptor.Moniker.Name switch
            {
                "Microsoft.VisualStudio.Shell.UserPromptService" => new UserPromptService(),
                "Microsoft.VisualStudio.ProjectSystem.Query.Remoting.QueryExecutionService"
                    when serviceDescriptor.Moniker.Version is { Major: 0, Minor: 2 or 3 } => new QueryExecutionService(projectPath),
                _ => null,
            };
            return new ValueTask<T?>(service as T);
        }

        public ValueTask<IDuplexPipe?> GetPipeAsync(ServiceMoniker serviceMoniker, ServiceActivationOptions options = default, CancellationToken cancellationToken = default)
            => new((IDuplexPipe?)null);
    }

    /// <summary>The workspace query: the selected project's path, or no project.</summary>
    private class QueryExecutionService(string? projectPath) : IQueryExecutionService
    {
        public Task<string> ExecuteQueryAsync(string query, CancellationToken cancellationToken)
        {
            var items = new JsonArray();
            if (projectPath is not null) items.Add(new JsonObject { ["Path"] = projectPath });
            return Task.FromResult(new JsonObject { ["Items"] = items }.ToJsonString());
        }

        public ValueTask<Guid> GetServiceIdentityAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<string> ExecuteRemoteExecutableAsync(string executable, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<IDisposable> SubscribeQueryResultsAsync(string query, IObserver<string> observer, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<IDisposable> TrackQueryUpdatesAsync(string query, IObserver<string> observer, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IAsyncEnumerable<string> QueryAsync(string query, CancellationToken cancellationToken) => throw new NotSupportedException();
    }

    /// <summary>Prompts are printed and answered with their default button; the dialog reads the user's actions from standard input.</summary>
    private class UserPromptService : IUserPromptService
    {
        public ValueTask<UserPromptResult> ShowUserPromptWithConfigurationAsync(string message, UserPromptConfiguration configuration, CancellationToken cancellationToken)
        {
            Console.WriteLine(message);
            var option = configuration is UserPromptConfiguration.OptionPrompt prompt ? prompt.Options[(int)prompt.DefaultOptionIndex] : UserPromptOption.None;
            return new ValueTask<UserPromptResult>(new UserPromptResult(option));
        }

        public async Task<DialogResult> ShowDialogAsync(IRemoteUserControl content, string title, DialogOption option, CancellationToken cancellationToken)
        {
            Console.WriteLine(title);
            var control = (RemoteUserControl)content;
            await control.GetXamlAsync(cancellationToken);
            string? line;
            while ((line = await Console.In.ReadLineAsync(cancellationToken)) is not null && line != "Close")
            {
                await DialogAction(control.DataContext, line.Trim(), cancellationToken);
            }
            return option.DefaultButton;
        }

        public ValueTask<UserPromptResult> ShowUserPromptAsync(string message, IReadOnlyList<UserPromptOption> options, uint defaultOptionIndex, CancellationToken cancellationToken)
            => throw new NotSupportedException();
    }

    /// <summary>
    /// One action on the dialog, through the names that its XAML binds: <c>Name</c> clicks a command
    /// or prints a value, <c>Path=Value</c> edits a property, <c>Path=@Path2</c> picks an object.
    /// </summary>
    private static async Task DialogAction(object dataContext, string action, CancellationToken cancellationToken)
    {
        int equals = action.IndexOf('=');
        if (equals < 0)
        {
            object? value = Find(dataContext, action);
            if (value is IAsyncCommand asyncCommand) await asyncCommand.ExecuteAsync(null, null!, cancellationToken);
            else if (value is IEnumerable list and not string)
            {
                int index = 0;
                foreach (object? item in list) Console.WriteLine($"{index++}: {Label(item)}");
            }
            else Console.WriteLine($"{action}: {Label(value)}");
            return;
        }

        string path = action[..equals], text = action[(equals + 1)..];
        int dot = path.LastIndexOf('.');
        object target = dot < 0 ? dataContext : Find(dataContext, path[..dot])!;
        PropertyInfo property = target.GetType().GetProperty(path[(dot + 1)..])!;
        Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        property.SetValue(target, text.StartsWith('@') ? Find(dataContext, text[1..])
            : type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
    }

    /// <summary>The object at a dotted path with [i] indexers, such as SelectedContexto.Tables[1].</summary>
    private static object? Find(object? value, string path)
    {
        foreach (Match part in Regex.Matches(path, @"(\w+)(?:\[(\d+)\])?"))
        {
            value = value?.GetType().GetProperty(part.Groups[1].Value)?.GetValue(value);
            if (part.Groups[2].Success) value = ((IList)value!)[int.Parse(part.Groups[2].Value)];
        }
        return value;
    }

    private static string? Label(object? value)
        => (value?.GetType().GetProperty("Display") ?? value?.GetType().GetProperty("Name"))?.GetValue(value)?.ToString() ?? value?.ToString();
}
