/*
 * Builds a Blazor dashboard page for a convenience store account by hand with RenderTreeBuilder
 * instead of Razor markup. On initialization it sends a user who is not logged in to the login
 * page. Otherwise it loads a tip and the dashboard figures for the session's company id through
 * DashboardService, then clears the loading flag. While loading, BuildRenderTree shows only a
 * spinner panel; afterwards it lays out indicator cards, a tips panel, a status section and a
 * quick-access section. Static helpers wrap MudBlazor components and take their inner content as
 * RenderFragment delegates, so sections are composed by passing methods or lambdas as fragments.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages
{
    [Layout(typeof(AdminLayout))]
    [Route("/dashboard-conveniencia")]
    public class DashboardConveniencia : ComponentBase
    {
        [Inject]
        private NavigationManager? Navigation { get; set; }

        [Inject]
        private SessionService? Session { get; set; }

        [Inject]
        private DashboardService DashboardService { get; set; } = default!;

        /// <summary>
        /// Starts as an empty instance so rendering never dereferences null; OnInitializedAsync
        /// replaces it only when the service returns a non-null result.
        /// </summary>
        private DashboardConvenienciaDto dashboard = new();

        private DicaSistemaDto? dica;

        /// <summary>
        /// Starts true because Blazor can render before the awaited calls in OnInitializedAsync
        /// finish, and that first render must show the loading panel rather than empty figures.
        /// </summary>
        private bool carregando = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early means no dashboard content is built until loading has finished.
            if (carregando)
            {
                builder.OpenComponent<MudPaper>(0);
                builder.AddComponentParameter(1, "Class", "pa-10 mt-6");
                // The method group converts to a RenderFragment, and MudPaper invokes it with its
                // own builder for its child content.
                builder.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderizarCarregando);
                builder.CloseComponent();
                return;
            }

            RenderizarTexto(builder, Typo.h4, "mb-1", null, Texto("👋 Bem-vindo ao CalsaLor"));
            RenderizarTexto(builder, Typo.subtitle1, "mb-6", null, Texto("Acompanhe seus pedidos e o desempenho da sua conveniência."));

            builder.OpenComponent<MudGrid>(10);
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(grade =>
            {
                // At the md breakpoint the widths 2 + 2 + 2 + 6 add up to the 12 grid columns, so
                // the four cards share one row; at sm each card takes 6 columns, so two fit per
                // row.
                RenderizarIndicador(grade, 2, "🛒 Total Pedidos", Color.Primary, dashboard.PedidosRecebidos);
                RenderizarIndicador(grade, 2, "✍\uFE0F Respondidos", Color.Warning, dashboard.RespostasEnviadas);
                RenderizarIndicador(grade, 2, "🏆 Pagos", Color.Info, dashboard.PedidosGanhos);
                RenderizarIndicador(grade, 6, "💰 Faturamento", Color.Success,
                    dashboard.Faturamento.ToString("C2", CultureInfo.GetCultureInfo("pt-BR")));
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(20);
            builder.AddComponentParameter(21, "Class", "pa-6 mt-6");
            builder.AddComponentParameter(22, "Elevation", 4);
            // RenderizarDicas is an instance method because it reads the dica field, unlike the
            // static helpers.
            builder.AddComponentParameter(23, "ChildContent", (RenderFragment)RenderizarDicas);
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(30);
            builder.AddComponentParameter(31, "Class", "mt-4");
            builder.AddComponentParameter(32, "ChildContent", (RenderFragment)(grade =>
            {
                // Both sections are passed as method groups and rendered inside the
                // title-and-paper frame that RenderizarSecao builds.
                RenderizarSecao(grade, "🏪 Status da Conveniência", RenderizarStatus);
                RenderizarSecao(grade, "⚡ Acesso Rápido", RenderizarAcessoRapido);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps any value into a fragment that writes it as text content, which lets strings,
        /// counts and formatted values share the RenderFragment parameters of the helpers.
        /// </summary>
        private static RenderFragment Texto(object? conteudo)
        {
            return builder => builder.AddContent(0, conteudo);
        }

        /// <summary>
        /// Class and Color are added only when given, so MudText keeps its own defaults otherwise;
        /// the sequence numbers stay fixed whether or not those parameters are emitted.
        /// </summary>
        private static void RenderizarTexto(RenderTreeBuilder builder, Typo typo, string? classe, Color? cor, RenderFragment conteudo)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", typo);

            if (classe != null)
            {
                builder.AddComponentParameter(2, "Class", classe);
            }

            if (cor != null)
            {
                builder.AddComponentParameter(3, "Color", cor.Value);
            }

            builder.AddComponentParameter(4, "ChildContent", conteudo);
            builder.CloseComponent();
        }

        private static void RenderizarCarregando(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "Spacing", 3);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(pilha =>
            {
                pilha.OpenComponent<MudProgressCircular>(4);
                pilha.AddComponentParameter(5, "Color", Color.Success);
                pilha.AddComponentParameter(6, "Indeterminate", true);
                pilha.AddComponentParameter(7, "Size", Size.Large);
                pilha.CloseComponent();

                RenderizarTexto(pilha, Typo.h5, null, null, Texto("🍻 Bem-vindo ao CalsaLor"));
                RenderizarTexto(pilha, Typo.subtitle1, null, null, Texto("Nós somos felizes por você fazer parte do CalsaLor!!!"));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// md sets the card width at medium screens, while xs fills the row and sm takes half of
        /// it.
        /// </summary>
        private static void RenderizarIndicador(RenderTreeBuilder builder, int md, string titulo, Color cor, object? valor)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", 6);
            builder.AddComponentParameter(3, "md", md);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(5);
                item.AddComponentParameter(6, "Class", "pa-4");
                item.AddComponentParameter(7, "Elevation", 4);
                item.AddComponentParameter(8, "ChildContent", (RenderFragment)(papel =>
                {
                    RenderizarTexto(papel, Typo.subtitle2, null, null, Texto(titulo));
                    // The value is shown large in the given color under the smaller title.
                    RenderizarTexto(papel, Typo.h3, null, cor, Texto(valor));
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderizarDicas(RenderTreeBuilder builder)
        {
            RenderizarTexto(builder, Typo.h6, "mb-4", null, Texto("🍻 Dicas do CalsaLor"));

            if (dica != null)
            {
                // The local copy is the reference the lambda captures, so the fragment uses the
                // object that passed the null check even if the field is reassigned before
                // MudAlert renders its content.
                var dicaAtual = dica;

                builder.OpenComponent<MudAlert>(10);
                builder.AddComponentParameter(11, "Severity", Severity.Info);
                builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(alerta =>
                {
                    alerta.OpenElement(13, "strong");
                    alerta.AddContent(14, dicaAtual.Titulo);
                    alerta.CloseElement();
                    // Only the two line breaks are inserted as raw markup; the title and text go
                    // through AddContent and are therefore rendered as text, not HTML.
                    alerta.AddMarkupContent(15, "<br><br>");
                    alerta.AddContent(16, dicaAtual.Texto);
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Each section takes half the width at md and the full width on small screens; the given
        /// content is written right after the title inside the same paper.
        /// </summary>
        private static void RenderizarSecao(RenderTreeBuilder builder, string titulo, RenderFragment conteudo)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "md", 6);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(4);
                item.AddComponentParameter(5, "Class", "pa-4");
                item.AddComponentParameter(6, "Elevation", 4);
                item.AddComponentParameter(7, "ChildContent", (RenderFragment)(papel =>
                {
                    RenderizarTexto(papel, Typo.h6, "mb-3", null, Texto(titulo));
                    conteudo(papel);
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderizarStatus(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAlert>(0);
            // Severity and text both come from StatusConveniencia through matching switches, so
            // the color and the message always describe the same status.
            builder.AddComponentParameter(1, "Severity", ObterStatusConveniencia());
            builder.AddComponentParameter(2, "Dense", true);
            builder.AddComponentParameter(3, "ChildContent", Texto(ObterTextoStatusConveniencia()));
            builder.CloseComponent();
        }

        private static void RenderizarAcessoRapido(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Row", true);
            builder.AddComponentParameter(2, "Spacing", 2);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(pilha =>
            {
                pilha.OpenComponent<MudButton>(4);
                pilha.AddComponentParameter(5, "Variant", Variant.Filled);
                pilha.AddComponentParameter(6, "Color", Color.Primary);
                pilha.AddComponentParameter(7, "Href", "/meus-pedidos");
                pilha.AddComponentParameter(8, "ChildContent", Texto("Pedidos"));
                pilha.CloseComponent();

                pilha.OpenComponent<MudButton>(9);
                pilha.AddComponentParameter(10, "Variant", Variant.Outlined);
                pilha.AddComponentParameter(11, "Color", Color.Success);
                pilha.AddComponentParameter(12, "Href", "/meu-cadastro");
                pilha.AddComponentParameter(13, "ChildContent", Texto("Cadastro"));
                pilha.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // The null-forgiving operators assume the injected services are present. Redirecting
            // with forceLoad true does a full page load, and returning leaves carregando true, so
            // only the spinner shows until the navigation happens.
            if (!Session!.IsLogged)
            {
                Navigation!.NavigateTo("/login", true);
                return;
            }

            carregando = true;

            // The tip and the dashboard are awaited one after the other, so the dashboard request
            // starts only after the tip has arrived.
            dica =
                await DashboardService.ObterDica();

            var retorno =
                await DashboardService.ObterDashboardConveniencia(
                    Session.EmpresaId);

            // A null response keeps the empty default instance, so the page still renders with its
            // initial values.
            if (retorno != null)
            {
                dashboard = retorno;
            }

            // Once OnInitializedAsync completes, Blazor renders again and BuildRenderTree takes
            // the full dashboard path.
            carregando = false;
        }

        private Severity ObterStatusConveniencia()
        {
            // The match is exact and case-sensitive: "Aprovada" gives Success, while any unlisted
            // string, including a differently cased one, falls back to Info.
            return dashboard.StatusConveniencia switch
            {
                "Aprovada" => Severity.Success,
                "Pendente" => Severity.Warning,
                "Bloqueada" => Severity.Error,
                "Rejeitada" => Severity.Error,
                _ => Severity.Info
            };
        }

        private string ObterTextoStatusConveniencia()
        {
            // For a status outside the four known values, the raw status string is shown
            // unchanged.
            return dashboard.StatusConveniencia switch
            {
                "Aprovada" => "🟢 Conveniência Aprovada",
                "Pendente" => "🟡 Cadastro em Análise",
                "Bloqueada" => "🔴 Conveniência Bloqueada",
                "Rejeitada" => "❌ Cadastro Rejeitado",
                _ => dashboard.StatusConveniencia
            };
        }
    }
}
