// Stand-in for the presentation framework: view-model base, commands and the host's dialogs and
// navigation.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;

namespace Solribex.Presentation.View;

/// <summary>Unit type: the input of screens that take none.</summary>
public readonly struct Void;

// The host's message dialog: a plain stand-in; the module injects it but never calls it.
public class MessageDialog;

/// <summary>The host's navigation: counts back-navigations.</summary>
public class NavigationController
{
    private int voltas;

    public int Voltas => voltas;

    public Task VoltarAsync()
    {
        Interlocked.Increment(ref voltas);
        return Task.CompletedTask;
    }
}

/// <summary>The host's file picker: the host names the .shp/.dbf pair beforehand; unset = cancelled.</summary>
public class OpenShapeFileDialog
{
    public string? CaminhoShp { get; set; }

    public string? CaminhoDbf { get; set; }

    public Task<(Stream? ShapeFile, Stream? DbfFile, string FileName)> OpenShapeFileAsync()
        => Task.FromResult<(Stream?, Stream?, string)>(CaminhoShp == null || CaminhoDbf == null
            ? (null, null, "")
            : (File.OpenRead(CaminhoShp), File.OpenRead(CaminhoDbf), Path.GetFileName(CaminhoShp)));
}

public enum SynchronizationBehavior
{
    /// <summary>An execution requested while a run is in progress is dropped.</summary>
    Ignore,

    /// <summary>An execution requested while a run is in progress runs after it.</summary>
    Enforced,
}

/// <summary>
/// ICommand over an async action whose runs never overlap. CanExecute is false while a run is in
/// progress or queued; CanExecuteChanged is raised when a run is accepted, and when it ends only if
/// resetWhenFinished.
/// </summary>
public class SynchronizedCommand(Func<Task> execute, SynchronizationBehavior behavior = default, bool resetWhenFinished = false) : ICommand
{
    private readonly object gate = new();
    private Task tail = Task.CompletedTask;
    private int pendentes;

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => Volatile.Read(ref pendentes) == 0;

    public void Execute(object? parameter) => _ = ExecuteAsync(parameter);

    /// <summary>Task of this execution: completed at once when dropped, faulted if the action throws.</summary>
    public Task ExecuteAsync(object? parameter = null)
    {
        var fim = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Task anterior;
        lock (gate)
        {
            if (pendentes > 0 && behavior == SynchronizationBehavior.Ignore)
            {
                return Task.CompletedTask;
            }

            pendentes++;
            anterior = tail;
            tail = fim.Task;
        }

        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        return Run(anterior, fim);
    }

    private async Task Run(Task anterior, TaskCompletionSource fim)
    {
        try
        {
            await anterior;
            await execute();
        }
        finally
        {
            lock (gate)
            {
                pendentes--;
            }

            fim.SetResult();
            if (resetWhenFinished)
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

/// <summary>Base of the screens' view models; the host starts a screen with <see cref="Executar"/>.</summary>
public abstract class ModeloApresentacaoBase<TInput> : INotifyPropertyChanged
{
    protected ModeloApresentacaoBase(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController)
    {
        Bus = bus;
        MessageDialog = messageDialog;
        SynchronizationContext = synchronizationContext;
        NavigationController = navigationController;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected Bus Bus { get; }

    protected MessageDialog MessageDialog { get; }

    protected SynchronizationContext SynchronizationContext { get; }

    protected NavigationController NavigationController { get; }

    /// <summary>Host entry: runs the screen's start sequence.</summary>
    public async Task Executar(TInput input) => await OnRunStarting(input);

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected virtual Task OnRunStarting(TInput input) => Task.CompletedTask;

    protected virtual Task TaskComandoVoltar() => NavigationController.VoltarAsync();
}
