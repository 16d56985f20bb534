/*
 * Renders the admin products page for the company in the current session. On start it sends users
 * who are not logged in to the login page. Otherwise it loads the company's products and its
 * in-stock-only order setting from ProdutoService. BuildRenderTree shows a loading panel until
 * that load finishes, then lists the products by category. Name filtering only narrows what is
 * shown, and the in-stock checkboxes and price fields write straight into the loaded DTO objects.
 * Salvar then sends every loaded product plus the setting back in one request, with the salvando
 * flag disabling the save button while that request runs.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages
{
    [Layout(typeof(AdminLayout))]
    [Route("/produtos")]
    public class Produtos : ComponentBase
    {
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        [Inject] private MudBlazor.ISnackbar Snackbar { get; set; } = null!;
        /// <summary>
        /// The session supplies both the IsLogged check and the EmpresaId used for loading and for
        /// saving, so both calls act on the same company.
        /// </summary>
        [Inject] private SessionService Session { get; set; } = null!;
        [Inject] private ProdutoService ProdutoService { get; set; } = null!;
        
        /// <summary>
        /// The name search text; an empty or whitespace-only value disables filtering, and both the
        /// displayed count and produtosFiltrados read it.
        /// </summary>
        private string filtro = "";
        /// <summary>
        /// Filled from the loaded result and sent back unchanged unless the page-level checkbox
        /// edits it.
        /// </summary>
        private bool receberSomenteProdutosEmEstoque;
        /// <summary>
        /// The editing state itself: checkbox and price callbacks mutate these DTO instances in
        /// place, and Salvar reads them. It starts as an empty list so rendering before the load,
        /// or after a null result, finds nothing to iterate.
        /// </summary>
        private List<ProdutoEmpresaDto> produtos = new();
        /// <summary>
        /// Starts true because Blazor renders once while OnInitializedAsync is still awaiting, and
        /// that render must show the loading panel.
        /// </summary>
        private bool carregando = true;
        /// <summary>
        /// True only while Salvar's request is in flight; it drives the button's Disabled state and
        /// its spinner text.
        /// </summary>
        private bool salvando;

        private const string UrlImagensProdutos = "https://api.lojabebidas.example/img/produtos/";

        /// <summary>
        /// Sequence numbers here are fixed per source position, and the diff uses them to match
        /// frames between renders. A new frame needs its own unused number. Inside the foreach
        /// loops the same numbers repeat on each iteration, so products are matched by their
        /// position in the list.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, only the spinner panel is emitted and the method returns before the
            // search field, list and save button are built.
            if (carregando)
            {
                builder.OpenComponent<MudPaper>(0);
                builder.AddComponentParameter(1, "Class", "pa-10 mt-6");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(carregandoPaper =>
                {
                    carregandoPaper.OpenComponent<MudStack>(3);
                    carregandoPaper.AddComponentParameter(4, "AlignItems", AlignItems.Center);
                    carregandoPaper.AddComponentParameter(5, "Spacing", 3);
                    carregandoPaper.AddAttribute(6, "ChildContent", (RenderFragment)(carregandoStack =>
                    {
                        carregandoStack.OpenComponent<MudProgressCircular>(7);
                        carregandoStack.AddComponentParameter(8, "Color", Color.Success);
                        carregandoStack.AddComponentParameter(9, "Indeterminate", true);
                        carregandoStack.AddComponentParameter(10, "Size", Size.Large);
                        carregandoStack.CloseComponent();
                        carregandoStack.AddMarkupContent(11, "\r\n\r\n            ");
                        carregandoStack.OpenComponent<MudText>(12);
                        carregandoStack.AddComponentParameter(13, "Typo", Typo.h5);
                        carregandoStack.AddAttribute(14, "ChildContent", (RenderFragment)(titulo =>
                        {
                            titulo.AddMarkupContent(15, "\r\n\r\n                📦 Produtos\r\n\r\n            ");
                        }));
                        carregandoStack.CloseComponent();
                        carregandoStack.AddMarkupContent(16, "\r\n\r\n            ");
                        carregandoStack.OpenComponent<MudText>(17);
                        carregandoStack.AddComponentParameter(18, "Typo", Typo.subtitle1);
                        carregandoStack.AddAttribute(19, "ChildContent", (RenderFragment)(mensagem =>
                        {
                            mensagem.AddMarkupContent(20, "\r\n\r\n                Carregando produtos...\r\n\r\n            ");
                        }));
                        carregandoStack.CloseComponent();
                    }));
                    carregandoPaper.CloseComponent();
                }));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudText>(21);
            builder.AddComponentParameter(22, "Typo", Typo.h4);
            builder.AddComponentParameter(23, "Class", "mb-4");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(titulo =>
            {
                titulo.AddMarkupContent(25, "\r\n\r\n    📦 Produtos\r\n\r\n");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\r\n\r\n");

            // Assigning filtro inside an EventCallback created with this makes the component
            // re-render afterwards, so the count and the grouped list update to the new text.
            builder.OpenComponent<MudTextField<string>>(27);
            builder.AddComponentParameter(28, "Label", "Pesquisar produto");
            builder.AddComponentParameter(29, "Placeholder", "Digite parte do nome...");
            builder.AddComponentParameter(30, "Variant", Variant.Outlined);
            builder.AddComponentParameter(31, "Adornment", Adornment.Start);
            builder.AddComponentParameter(32, "AdornmentIcon", Icons.Material.Filled.Search);
            builder.AddComponentParameter(33, "Class", "mb-4");
            builder.AddComponentParameter(34, "Value", filtro);
            builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { filtro = valor; }));
            builder.CloseComponent();
            builder.AddMarkupContent(36, "\r\n\r\n");

            builder.OpenComponent<MudStack>(37);
            builder.AddComponentParameter(38, "Row", true);
            builder.AddComponentParameter(39, "Spacing", 2);
            builder.AddComponentParameter(40, "Class", "mb-4");
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(botoes =>
            {
                botoes.OpenComponent<MudButton>(42);
                botoes.AddComponentParameter(43, "Color", Color.Primary);
                botoes.AddComponentParameter(44, "Variant", Variant.Filled);
                // Both bulk buttons go through EventCallback, so the re-render after them
                // refreshes every checkbox and enables or disables every price field.
                botoes.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MarcarTodos));
                botoes.AddAttribute(46, "ChildContent", (RenderFragment)(texto =>
                {
                    texto.AddMarkupContent(47, "\r\n        Marcar Todos\r\n    ");
                }));
                botoes.CloseComponent();
                botoes.AddMarkupContent(48, "\r\n\r\n    ");
                botoes.OpenComponent<MudButton>(49);
                botoes.AddComponentParameter(50, "Color", Color.Warning);
                botoes.AddComponentParameter(51, "Variant", Variant.Outlined);
                botoes.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DesmarcarTodos));
                botoes.AddAttribute(53, "ChildContent", (RenderFragment)(texto =>
                {
                    texto.AddMarkupContent(54, "\r\n        Desmarcar Todos\r\n    ");
                }));
                botoes.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(55, "\r\n\r\n");

            builder.OpenComponent<MudPaper>(56);
            builder.AddComponentParameter(57, "Class", "pa-4 mb-4");
            builder.AddAttribute(58, "ChildContent", (RenderFragment)(opcoes =>
            {
                // Two-way binding of the company-wide option; the value only reaches the server
                // when Salvar runs.
                opcoes.OpenComponent<MudCheckBox<bool>>(59);
                opcoes.AddComponentParameter(60, "Label", "Receber apenas pedidos dos produtos que possuo em estoque");
                opcoes.AddComponentParameter(61, "Value", receberSomenteProdutosEmEstoque);
                opcoes.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<bool>(this, valor => { receberSomenteProdutosEmEstoque = valor; }));
                opcoes.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(63, "\r\n\r\n");

            builder.OpenComponent<MudPaper>(64);
            builder.AddComponentParameter(65, "Class", "pa-4");
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(lista =>
            {
                lista.OpenComponent<MudText>(67);
                lista.AddComponentParameter(68, "Typo", Typo.subtitle2);
                lista.AddComponentParameter(69, "Class", "mb-2");
                lista.AddAttribute(70, "ChildContent", (RenderFragment)(contagem =>
                {
                    contagem.AddMarkupContent(71, "\r\n\r\n        Produtos encontrados:\r\n\r\n        ");
                    // Repeats the predicate of produtosFiltrados, so the two must change together.
                    // For example, filtro "cer" matches both "Cerveja" and "CERVEJA" because the
                    // comparison ignores case, while filtro "  " counts every product.
                    contagem.AddContent(72, produtos.Count(x =>
                        string.IsNullOrWhiteSpace(filtro) ||
                        x.Nome.Contains(filtro, StringComparison.OrdinalIgnoreCase)));
                }));
                lista.CloseComponent();

                // Only filtered products are grouped, with groups sorted by category key using the
                // default string ordering. A category whose products are all filtered out gets no
                // divider or heading.
                foreach (var grupo in produtosFiltrados.GroupBy(x => x.CategoriaProduto).OrderBy(x => x.Key))
                {
                    lista.OpenComponent<MudDivider>(73);
                    lista.AddComponentParameter(74, "Class", "mt-4 mb-2");
                    lista.CloseComponent();

                    lista.OpenComponent<MudText>(75);
                    lista.AddComponentParameter(76, "Typo", Typo.h6);
                    lista.AddComponentParameter(77, "Color", Color.Primary);
                    lista.AddComponentParameter(78, "Class", "mb-2");
                    lista.AddAttribute(79, "ChildContent", (RenderFragment)(categoria =>
                    {
                        // The heading shows the category key upper-cased with the current
                        // culture's rules; the grouping itself still uses the original key.
                        categoria.AddContent(80, grupo.Key.ToUpper());
                    }));
                    lista.CloseComponent();

                    foreach (var produto in grupo)
                    {
                        lista.OpenComponent<MudPaper>(81);
                        lista.AddComponentParameter(82, "Class", "pa-2 mb-2");
                        lista.AddAttribute(83, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudStack>(84);
                            item.AddComponentParameter(85, "Row", true);
                            item.AddComponentParameter(86, "AlignItems", AlignItems.Center);
                            item.AddComponentParameter(87, "Spacing", 2);
                            item.AddAttribute(88, "ChildContent", (RenderFragment)(linha =>
                            {
                                linha.OpenComponent<MudImage>(89);
                                // The image address is the constant base followed by the product
                                // id and ".jpg", so a product with id 42 loads "42.jpg" from that
                                // base.
                                linha.AddComponentParameter(90, "Src", $"{UrlImagensProdutos}{produto.ProdutoId}.jpg");
                                linha.AddComponentParameter(91, "Width", 80);
                                linha.AddComponentParameter(92, "Height", 80);
                                linha.CloseComponent();
                                linha.AddMarkupContent(93, "\r\n\r\n                    ");

                                linha.OpenComponent<MudStack>(94);
                                linha.AddComponentParameter(95, "Row", true);
                                linha.AddComponentParameter(96, "AlignItems", AlignItems.Center);
                                linha.AddComponentParameter(97, "Spacing", 2);
                                linha.AddAttribute(98, "ChildContent", (RenderFragment)(campos =>
                                {
                                    campos.OpenComponent<MudCheckBox<bool>>(99);
                                    campos.AddComponentParameter(100, "Value", produto.EmEstoque);
                                    // Writing EmEstoque here and re-rendering is what flips the
                                    // Disabled state of this product's price field.
                                    campos.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<bool>(this, valor => { produto.EmEstoque = valor; }));
                                    campos.CloseComponent();
                                    campos.AddMarkupContent(102, "\r\n\r\n                        ");
                                    campos.OpenComponent<MudNumericField<decimal>>(103);
                                    campos.AddComponentParameter(104, "Label", "Valor");
                                    campos.AddComponentParameter(105, "Variant", Variant.Outlined);
                                    campos.AddComponentParameter(106, "Style", "width:140px;");
                                    // With Immediate off, MudBlazor commits the typed price when
                                    // the field loses focus or Enter is pressed, not on every
                                    // keystroke.
                                    campos.AddComponentParameter(107, "Immediate", false);
                                    campos.AddComponentParameter(108, "HideSpinButtons", true);
                                    campos.AddComponentParameter(109, "Format", "0.00");
                                    // The pt-BR culture uses a comma as the decimal separator, so
                                    // with Format "0.00" a value of 12.5 shows as "12,50".
                                    campos.AddComponentParameter(110, "Culture", CultureInfo.GetCultureInfo("pt-BR"));
                                    campos.AddComponentParameter(111, "Adornment", Adornment.Start);
                                    campos.AddComponentParameter(112, "AdornmentText", "R$");
                                    // Out-of-stock products keep their price in the DTO and Salvar
                                    // still sends it; only the editing is blocked.
                                    campos.AddComponentParameter(113, "Disabled", !produto.EmEstoque);
                                    campos.AddComponentParameter(114, "Value", produto.ValorUnitario);
                                    campos.AddComponentParameter(115, "ValueChanged", EventCallback.Factory.Create<decimal>(this, valor => { produto.ValorUnitario = valor; }));
                                    campos.CloseComponent();
                                }));
                                linha.CloseComponent();
                                linha.AddMarkupContent(116, "\r\n\r\n                    ");

                                linha.OpenComponent<MudStack>(117);
                                linha.AddComponentParameter(118, "Spacing", 0);
                                linha.AddAttribute(119, "ChildContent", (RenderFragment)(detalhes =>
                                {
                                    detalhes.OpenComponent<MudText>(120);
                                    detalhes.AddComponentParameter(121, "Typo", Typo.body1);
                                    detalhes.AddAttribute(122, "ChildContent", (RenderFragment)(nome =>
                                    {
                                        nome.AddContent(123, produto.Nome);
                                    }));
                                    detalhes.CloseComponent();
                                    detalhes.AddMarkupContent(124, "\r\n\r\n                        ");
                                    detalhes.OpenComponent<MudText>(125);
                                    detalhes.AddComponentParameter(126, "Typo", Typo.caption);
                                    detalhes.AddComponentParameter(127, "Color", Color.Secondary);
                                    detalhes.AddAttribute(128, "ChildContent", (RenderFragment)(codigo =>
                                    {
                                        codigo.AddMarkupContent(129, "\r\n                            Código: ");
                                        codigo.AddContent(130, produto.ProdutoId);
                                    }));
                                    detalhes.CloseComponent();
                                    detalhes.AddMarkupContent(131, "\r\n\r\n                        ");
                                    detalhes.OpenComponent<MudText>(132);
                                    detalhes.AddComponentParameter(133, "Typo", Typo.caption);
                                    detalhes.AddComponentParameter(134, "Color", Color.Secondary);
                                    detalhes.AddAttribute(135, "ChildContent", (RenderFragment)(gtin =>
                                    {
                                        gtin.AddMarkupContent(136, "\r\n                            GTIN-13: ");
                                        gtin.AddContent(137, produto.GTIN13);
                                    }));
                                    detalhes.CloseComponent();
                                }));
                                linha.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        lista.CloseComponent();
                    }
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(138, "\r\n\r\n\r\n");

            builder.OpenComponent<MudButton>(139);
            builder.AddComponentParameter(140, "Class", "mt-4");
            builder.AddComponentParameter(141, "Color", Color.Success);
            builder.AddComponentParameter(142, "Variant", Variant.Filled);
            // Disabling the button while salvando is true blocks a second click from starting
            // another save on top of the running one.
            builder.AddComponentParameter(143, "Disabled", salvando);
            builder.AddComponentParameter(144, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Salvar));
            builder.AddAttribute(145, "ChildContent", (RenderFragment)(botao =>
            {
                // The spinner branch replaces the "Salvar" label while a save is running; return
                // keeps the plain label from being added as well.
                if (salvando)
                {
                    botao.OpenComponent<MudProgressCircular>(146);
                    botao.AddComponentParameter(147, "Size", Size.Small);
                    botao.AddComponentParameter(148, "Indeterminate", true);
                    botao.AddComponentParameter(149, "Class", "mr-2");
                    botao.CloseComponent();
                    botao.AddMarkupContent(150, "<span>Salvando...</span>");
                    return;
                }

                botao.AddMarkupContent(151, "<span>Salvar</span>");
            }));
            builder.CloseComponent();
        }
        
        /// <summary>
        /// Runs once when the component is first initialized; its first await lets Blazor render
        /// the loading panel.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (!Session.IsLogged)
            {
                // forceLoad makes a full browser navigation. carregando is left true, so the
                // loading panel is what stays visible until the navigation replaces the page.
                Navigation.NavigateTo("/login", forceLoad: true);
                return;
            }

            carregando = true;
            // The company id comes from the session, so the page always shows the logged-in
            // company's catalogue.
            var resultado = await ProdutoService.ObterProdutos(Session.EmpresaId);
            // Cleared right after the await so the re-render that Blazor performs when this method
            // completes shows the list.
            carregando = false;

            // On a null result the empty list and the false option stay in place, so the page
            // shows "Produtos encontrados: 0" and no groups.
            if (resultado != null)
            {
                produtos = resultado.Produtos;
                receberSomenteProdutosEmEstoque = resultado.ReceberSomentePedidosComProdutosEmEstoque;
            }
        }
        
        /// <summary>
        /// Re-evaluated lazily on every access, so each render reflects the current filtro without
        /// any cached copy to refresh.
        /// </summary>
        private IEnumerable<ProdutoEmpresaDto> produtosFiltrados =>
            produtos.Where(x =>
                string.IsNullOrWhiteSpace(filtro) ||
                x.Nome.Contains(filtro, StringComparison.OrdinalIgnoreCase));
        
        /// <summary>
        /// Both act on the whole produtos list, including products hidden by the current filter,
        /// and those changes are saved too.
        /// </summary>
        private void MarcarTodos() => produtos.ForEach(x => x.EmEstoque = true);
        private void DesmarcarTodos() => produtos.ForEach(x => x.EmEstoque = false);
        
        /// <summary>
        /// Salvar is invoked through an EventCallback, so the component re-renders at the first
        /// await, which shows the spinner, and again when the method finishes, which restores the
        /// label.
        /// </summary>
        private async Task Salvar()
        {
            salvando = true;
            try
            {
                // Every loaded product is projected, not just the filtered ones, carrying only id,
                // stock flag and unit price; names, GTIN and category stay behind.
                await ProdutoService.Salvar(new SalvarProdutosEmpresaDto
                {
                    EmpresaId = Session.EmpresaId,
                    ReceberSomentePedidosComProdutosEmEstoque = receberSomenteProdutosEmEstoque,
                    Produtos = produtos.Select(x => new ProdutoEmpresaSalvarDto
                    {
                        ProdutoId = x.ProdutoId,
                        EmEstoque = x.EmEstoque,
                        ValorUnitario = x.ValorUnitario
                    }).ToList()
                });

                // Reached only when ProdutoService.Salvar completes without throwing; an exception
                // skips the snackbar and propagates out of the handler.
                Snackbar.Add("Produtos atualizados com sucesso!", MudBlazor.Severity.Success);
            }
            finally
            {
                // Resetting in finally re-enables the button after both success and failure.
                salvando = false;
            }
        }
    }
}
