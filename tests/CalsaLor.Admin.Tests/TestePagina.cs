using ApiSimulada;
using Bunit.Rendering;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Config;
using CalsaLor.Admin.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MudBlazor.Services;

namespace CalsaLor.Admin.Tests;

/// <summary>
/// Each test gets its own stand-in API, hosted in the test process with fresh seed data, and the
/// panel's services registered as Program.cs registers them, their requests reaching that API.
/// </summary>
public abstract class TestePagina : BunitContext, IAsyncLifetime
{
    protected readonly WebApplication Api;

    protected readonly Dados Dados;

    protected TestePagina()
    {
        Api = Servidor.Criar([], builder =>
        {
            builder.WebHost.UseTestServer();
            builder.Logging.ClearProviders();
        });
        Api.StartAsync().GetAwaiter().GetResult();
        Dados = Api.Services.GetRequiredService<Dados>();

        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        Services.AddServicosDaApi(new Uri("http://127.0.0.1:5080"));
        Services.ConfigureHttpClientDefaults(http =>
            http.ConfigurePrimaryHttpMessageHandler(() => Api.GetTestServer().CreateHandler()));
    }

    protected SessionService Sessao => Services.GetRequiredService<SessionService>();

    protected NavigationManager Navegacao => Services.GetRequiredService<NavigationManager>();

    protected IEnumerable<string?> Avisos =>
        Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message);

    protected void Entrar(string role, int empresaId)
    {
        Sessao.Token = "token";
        Sessao.Role = role;
        Sessao.EmpresaId = empresaId;
    }

    /// <summary>
    /// Renders the page as the router does, inside its layout with the MudBlazor providers.
    /// </summary>
    protected IRenderedComponent<ContainerFragment> Pagina<TPagina>(params (string Nome, object Valor)[] parametros)
        where TPagina : IComponent
    {
        var layout = typeof(TPagina).GetCustomAttributes(typeof(LayoutAttribute), true)
            .Cast<LayoutAttribute>().Single().LayoutType;

        return Render(arvore =>
        {
            arvore.OpenComponent(0, layout);
            arvore.AddComponentParameter(1, "Body", (RenderFragment)(corpo =>
            {
                corpo.OpenComponent<TPagina>(0);
                foreach (var (nome, valor) in parametros)
                    corpo.AddComponentParameter(1, nome, valor);
                corpo.CloseComponent();
            }));
            arvore.CloseComponent();
        });
    }

    /// <summary>
    /// Types into the field with this label, as its input reports it to the page.
    /// </summary>
    protected static void Preencher<TValor>(IRenderedComponent<ContainerFragment> cut, string rotulo, TValor valor)
    {
        MudBaseInput<TValor>? campo = null;
        cut.WaitForAssertion(() => campo = Campo<TValor>(cut, rotulo));
        cut.InvokeAsync(() => campo!.ValueChanged.InvokeAsync(valor)).GetAwaiter().GetResult();
    }

    protected static MudBaseInput<TValor> Campo<TValor>(IRenderedComponent<ContainerFragment> cut, string rotulo) =>
        cut.FindComponents<MudBaseInput<TValor>>().First(c => c.Instance.Label == rotulo).Instance;

    protected static IRenderedComponent<MudTextField<string>> CampoDeTexto(IRenderedComponent<ContainerFragment> cut, string rotulo) =>
        cut.FindComponents<MudTextField<string>>().First(c => c.Instance.Label == rotulo);

    protected static void SairDoCampo(IRenderedComponent<ContainerFragment> cut, string rotulo) =>
        cut.WaitForAssertion(() => CampoDeTexto(cut, rotulo).Find("input").Blur());

    /// <summary>
    /// A user can only reach the page behind a modal dialog once it has closed; the pause is a
    /// user's pace, which lets an inline dialog report its closing before the next click.
    /// </summary>
    protected static void DialogoFechado(IRenderedComponent<ContainerFragment> cut)
    {
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        Thread.Sleep(300);
    }

    /// <summary>
    /// Waits for the button to be shown and enabled, as a user would, then clicks it.
    /// </summary>
    protected static void Clicar(IRenderedComponent<ContainerFragment> cut, string texto)
    {
        cut.WaitForAssertion(() =>
        {
            var botao = cut.FindAll("button").LastOrDefault(b => b.TextContent.Trim() == texto && !b.HasAttribute("disabled"));
            Assert.NotNull(botao);
            botao.Click();
        });
    }

    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// MudBlazor's services only dispose asynchronously.
    /// </summary>
    async Task IAsyncLifetime.DisposeAsync()
    {
        await base.DisposeAsync();
        await Api.DisposeAsync();
    }
}
