/*
 * Admin page that lists paid orders and lets the user filter them by date range, company, city,
 * state and region. On first render it sends anyone who is not a logged-in "Admin" to the login
 * page. Otherwise it loads the company list, which feeds the filter choices, and then queries the
 * orders. Every query passes whatever filter fields are set at that moment.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages;

[Layout(typeof(AdminLayout))]
public partial class Pedidos : ComponentBase
{
    private static readonly System.Globalization.CultureInfo CulturaBrasileira =
        System.Globalization.CultureInfo.GetCultureInfo("pt-BR");

    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private SessionService Session { get; set; } = null!;
    [Inject] private EmpresasService EmpresasService { get; set; } = null!;
    [Inject] private RelatoriosService RelatoriosService { get; set; } = null!;

    private List<PedidoPagoAdminDto> pedidos = [];
    private List<EmpresaDto> empresas = [];
    private bool carregando = true;

    private DateTime? dataInicial;
    private DateTime? dataFinal;
    private int? empresaIdFiltro;
    private string? cidadeFiltro;
    private string? ufFiltro;
    private int? regiaoFiltro;
    private bool filtrando;

    /// <summary>
    /// Blank cities are dropped, and duplicates that differ only in case collapse into the first
    /// one seen, so "Recife" and "RECIFE" give one option.
    /// </summary>
    private IEnumerable<string> CidadesDisponiveis =>
        empresas
            .Select(e => e.Cidade)
            .Where(c => !string.IsNullOrWhiteSpace(c))
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(c => c, StringComparer.CurrentCultureIgnoreCase);

    private IEnumerable<string> EstadosDisponiveis =>
        empresas
            .Select(e => e.UF)
            .Where(uf => !string.IsNullOrWhiteSpace(uf))
            .Distinct(StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(uf => uf, StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Regions are integers, so no blank check is needed and they sort numerically.
    /// </summary>
    private IEnumerable<int> RegioesDisponiveis =>
        empresas
            .Select(e => e.Regiao)
            .Distinct()
            .OrderBy(regiao => regiao);

    protected override async Task OnInitializedAsync()
    {
        // The role check is an exact, case-sensitive match. After the redirect, carregando stays
        // true because the try block never runs.
        if (!Session.IsLogged || Session.Role != "Admin")
        {
            Navigation.NavigateTo("/login", forceLoad: true);
            return;
        }

        try
        {
            // Companies load first, so if that call throws, no order query is made and only one
            // error message appears.
            empresas = await EmpresasService.ObterEmpresas();
            await CarregarPedidos();
        }
        catch
        {
            Snackbar.Add("Não foi possível carregar os pedidos pagos.", Severity.Error);
        }
        finally
        {
            carregando = false;
        }
    }

    private async Task Filtrar()
    {
        // Only the calendar days are compared. Two values on the same day with a later time on the
        // start date still pass.
        if (dataInicial.HasValue && dataFinal.HasValue && dataInicial.Value.Date > dataFinal.Value.Date)
        {
            Snackbar.Add("A Data Inicial não pode ser posterior à Data Final.", Severity.Warning);
            return;
        }

        await CarregarPedidos();
    }

    private async Task CarregarPedidos()
    {
        try
        {
            filtrando = true;
            // If this call throws, pedidos keeps its previous results, so the list shown is not
            // cleared.
            pedidos = await RelatoriosService.ObterPedidosPagos(dataInicial, dataFinal, empresaIdFiltro, cidadeFiltro, ufFiltro, regiaoFiltro);
        }
        catch
        {
            Snackbar.Add("Não foi possível consultar os pedidos pagos.", Severity.Error);
        }
        finally
        {
            filtrando = false;
        }
    }

    private async Task LimparFiltros()
    {
        // Every filter is reset before the reload, so the query passes null for all six of them.
        dataInicial = null;
        dataFinal = null;
        empresaIdFiltro = null;
        cidadeFiltro = null;
        ufFiltro = null;
        regiaoFiltro = null;
        await CarregarPedidos();
    }
}
