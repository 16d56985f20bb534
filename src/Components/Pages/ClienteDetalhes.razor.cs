/*
 * Shows one client's details and addresses on an admin page reached by an integer client id in the
 * URL, drawn with MudBlazor components. On startup it checks the session and sends users who are
 * not logged in to the login page; otherwise it loads the client and then that client's addresses
 * from ClientesService. The render tree is built by hand. It shows a spinner while no client is
 * loaded, then a data grid, one card per address and a link to the edit page. The render method
 * reads only the two fields that the startup method fills.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages
{
    /// <summary>
    /// The int constraint means this route matches only when the last segment parses as an integer,
    /// so other values never reach this component.
    /// </summary>
    [Layout(typeof(AdminLayout))]
    [Route("/clientes/{Id:int}")]
    public class ClienteDetalhes : ComponentBase
    {
        /// <summary>
        /// Filled from the {Id} route segment; both service calls and the edit link use it.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; } = default!;

        [Inject]
        private SessionService Session { get; set; } = default!;

        [Inject]
        private ClientesService ClientesService { get; set; } = default!;

        /// <summary>
        /// Null means the client is not loaded yet. The render method shows the spinner for as long
        /// as it stays null, including when the service returns null.
        /// </summary>
        private ClienteDetalheDto? cliente;
        /// <summary>
        /// Starts empty so the address loop has a list to walk before loading finishes.
        /// </summary>
        private List<EnderecoClienteDto> enderecos = new();

        /// <summary>
        /// The integer passed to each builder call is the sequence number Blazor uses to match
        /// frames between renders. Keep each one a literal, fixed to its place in the source and
        /// increasing within its builder; gaps such as 16 or 23 are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h4);
            builder.AddComponentParameter(2, "Class", "mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(titulo =>
                titulo.AddMarkupContent(4, "Consulta de Cliente")));
            builder.CloseComponent();

            // The first render happens before loading completes, so this branch shows the spinner.
            // The early return also hides the address section and the edit button until the client
            // exists.
            if (cliente == null)
            {
                builder.OpenComponent<MudProgressCircular>(5);
                builder.AddComponentParameter(6, "Indeterminate", true);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudPaper>(7);
            builder.AddComponentParameter(8, "Class", "pa-6");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(dados =>
            {
                dados.OpenComponent<MudText>(10);
                dados.AddComponentParameter(11, "Typo", Typo.h5);
                dados.AddComponentParameter(12, "Color", Color.Primary);
                dados.AddComponentParameter(13, "Class", "mb-4");
                dados.AddAttribute(14, "ChildContent", (RenderFragment)(t =>
                    t.AddMarkupContent(15, "DADOS DO CLIENTE")));
                dados.CloseComponent();

                dados.OpenComponent<MudGrid>(17);
                dados.AddAttribute(18, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(19);
                    grid.AddComponentParameter(20, "xs", 4);
                    // AddMarkupContent inserts raw HTML, so the <b> tags render as bold. Client
                    // values below use AddContent, which outputs encoded text.
                    grid.AddAttribute(21, "ChildContent", (RenderFragment)(i => i.AddMarkupContent(22, "<b>ID</b>")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(24);
                    grid.AddComponentParameter(25, "xs", 8);
                    grid.AddAttribute(26, "ChildContent", (RenderFragment)(i =>
                    {
                        i.AddMarkupContent(27, "#");
                        // A client with Id 42 shows as "#42".
                        i.AddContent(28, cliente.Id);
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(30);
                    grid.AddComponentParameter(31, "xs", 4);
                    grid.AddAttribute(32, "ChildContent", (RenderFragment)(i => i.AddMarkupContent(33, "<b>NOME</b>")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(35);
                    grid.AddComponentParameter(36, "xs", 8);
                    grid.AddAttribute(37, "ChildContent", (RenderFragment)(i => i.AddContent(38, cliente.Nome)));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(40);
                    grid.AddComponentParameter(41, "xs", 4);
                    grid.AddAttribute(42, "ChildContent", (RenderFragment)(i => i.AddMarkupContent(43, "<b>WHATSAPP</b>")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(45);
                    grid.AddComponentParameter(46, "xs", 8);
                    grid.AddAttribute(47, "ChildContent", (RenderFragment)(i => i.AddContent(48, cliente.WhatsApp)));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(50);
                    grid.AddComponentParameter(51, "xs", 4);
                    grid.AddAttribute(52, "ChildContent", (RenderFragment)(i => i.AddMarkupContent(53, "<b>E-MAIL</b>")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(55);
                    grid.AddComponentParameter(56, "xs", 8);
                    grid.AddAttribute(57, "ChildContent", (RenderFragment)(i => i.AddContent(58, cliente.Email)));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(60);
                    grid.AddComponentParameter(61, "xs", 4);
                    grid.AddAttribute(62, "ChildContent", (RenderFragment)(i => i.AddMarkupContent(63, "<b>CADASTRO</b>")));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(65);
                    grid.AddComponentParameter(66, "xs", 8);
                    grid.AddAttribute(67, "ChildContent", (RenderFragment)(i =>
                        i.AddContent(68, cliente.DataCadastro.ToString("dd/MM/yyyy HH:mm"))));
                    grid.CloseComponent();
                }));
                dados.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(69);
            builder.AddComponentParameter(70, "Class", "pa-6 mt-4");
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(lista =>
            {
                lista.OpenComponent<MudText>(72);
                lista.AddComponentParameter(73, "Typo", Typo.h5);
                lista.AddComponentParameter(74, "Color", Color.Primary);
                lista.AddComponentParameter(75, "Class", "mb-4");
                lista.AddAttribute(76, "ChildContent", (RenderFragment)(t =>
                    t.AddMarkupContent(77, "🏠 ENDEREÇOS")));
                lista.CloseComponent();

                // Every card reuses the same sequence numbers and no key is set, so on re-render
                // Blazor matches the cards by their position in the list.
                foreach (var endereco in enderecos)
                {
                    lista.OpenComponent<MudPaper>(78);
                    lista.AddComponentParameter(79, "Class", "pa-4 mb-2");
                    lista.AddComponentParameter(80, "Elevation", 1);
                    lista.AddAttribute(81, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudText>(82);
                        card.AddComponentParameter(83, "Typo", Typo.subtitle1);
                        card.AddAttribute(84, "ChildContent", (RenderFragment)(nome =>
                        {
                            // A null, empty or whitespace-only name falls back to the label
                            // "Endereço".
                            nome.AddContent(85, string.IsNullOrWhiteSpace(endereco.Nome) ? "Endereço" : endereco.Nome);

                            // The chip is added inside the same subtitle text, so it appears right
                            // after the name.
                            if (endereco.Principal)
                            {
                                nome.OpenComponent<MudChip<string>>(86);
                                nome.AddComponentParameter(87, "Color", Color.Success);
                                nome.AddComponentParameter(88, "Size", Size.Small);
                                nome.AddComponentParameter(89, "Class", "ml-2");
                                nome.AddAttribute(90, "ChildContent", (RenderFragment)(chip =>
                                    chip.AddMarkupContent(91, "Principal")));
                                nome.CloseComponent();
                            }
                        }));
                        card.CloseComponent();

                        card.OpenComponent<MudText>(93);
                        card.AddAttribute(94, "ChildContent", (RenderFragment)(t =>
                        {
                            // Shows as "Rua, Numero"; if either part is null, only that part
                            // renders as nothing.
                            t.AddContent(95, endereco.Rua);
                            t.AddContent(96, ", ");
                            t.AddContent(97, endereco.Numero);
                        }));
                        card.CloseComponent();

                        card.OpenComponent<MudText>(99);
                        card.AddAttribute(100, "ChildContent", (RenderFragment)(t =>
                            t.AddContent(101, endereco.Bairro)));
                        card.CloseComponent();

                        card.OpenComponent<MudText>(103);
                        card.AddAttribute(104, "ChildContent", (RenderFragment)(t =>
                        {
                            t.AddContent(105, endereco.Cidade);
                            // City and state are joined with a slash, for example "Cidade/UF".
                            t.AddContent(106, "/");
                            t.AddContent(107, endereco.Estado);
                        }));
                        card.CloseComponent();

                        card.OpenComponent<MudText>(109);
                        card.AddAttribute(110, "ChildContent", (RenderFragment)(t =>
                        {
                            t.AddMarkupContent(111, "CEP: ");
                            t.AddContent(112, endereco.CEP);
                        }));
                        card.CloseComponent();
                    }));
                    lista.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(113);
            builder.AddComponentParameter(114, "Variant", Variant.Filled);
            builder.AddComponentParameter(115, "Color", Color.Primary);
            builder.AddComponentParameter(116, "Class", "mt-4");
            // The link is built from the route Id, not from cliente.Id, and points to this
            // client's edit route.
            builder.AddComponentParameter(117, "Href", $"/clientes/{Id}/editar");
            builder.AddAttribute(118, "ChildContent", (RenderFragment)(t => t.AddMarkupContent(119, "EDITAR")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Blazor renders once when this method first yields, then again when it completes. With no
        /// render in between the two awaits, the client data and the addresses show up together.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The session is checked before any service call, so users who are not logged in
            // trigger no data load.
            if (!Session.IsLogged)
            {
                // forceLoad true does a full browser reload of /login instead of client-side
                // routing. The return leaves cliente null, so only the spinner is drawn until the
                // page changes.
                Navigation.NavigateTo("/login", true);
                return;
            }

            // The calls run one after the other, so the address request starts only after the
            // client request completes.
            cliente = await ClientesService.ObterCliente(Id);
        
            // Replaces the initial empty list. Addresses render in the order the service returns
            // them.
            enderecos = await ClientesService
                .ObterEnderecos(Id);
        }
    }
}
