/*
 * Frames every admin page. It registers the MudBlazor theme, popover, dialog and snackbar
 * providers, then lays out an app bar, a side drawer holding the navigation menu, and the main
 * area where the routed page renders. The menu entries depend on SessionService.Role, which is
 * read each time the menu renders. The exit button clears the session fields and forces a full
 * reload at /login.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Layouts;

public class AdminLayout : LayoutComponentBase
{
    /// <summary>
    /// SVG path markup passed to the exit button's StartIcon parameter.
    /// </summary>
    private const string SairIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 7l-1.41 1.41L18.17 11H8v2h10.17l-2.58 2.58L17 17l5-5zM4 5h8V3H4c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h8v-2H4V5z\"/>";

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private SessionService Session { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The providers are siblings of MudLayout, so dialogs, popovers and snackbars opened from
        // any page under this layout have a host to render in.
        builder.OpenComponent<MudThemeProvider>(0);
        builder.CloseComponent();
        builder.OpenComponent<MudPopoverProvider>(1);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(2);
        builder.CloseComponent();
        builder.OpenComponent<MudSnackbarProvider>(3);
        builder.CloseComponent();

        builder.OpenComponent<MudLayout>(4);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderLayout);
        builder.CloseComponent();
    }

    private void RenderLayout(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAppBar>(0);
        builder.AddComponentParameter(1, "Elevation", 1);
        builder.AddComponentParameter(2, "Style", "background:#0A2E8A;");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderAppBar);
        builder.CloseComponent();

        builder.OpenComponent<MudDrawer>(4);
        // The drawer is always open and persistent, with no toggle bound, so this layout gives no
        // way to collapse the menu.
        builder.AddComponentParameter(5, "Open", true);
        builder.AddComponentParameter(6, "Elevation", 1);
        builder.AddComponentParameter(7, "Variant", DrawerVariant.Persistent);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(drawer =>
        {
            drawer.OpenComponent<MudNavMenu>(0);
            drawer.AddComponentParameter(1, "ChildContent", (RenderFragment)RenderMenu);
            drawer.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudMainContent>(9);
        // The top padding keeps page content clear of the app bar.
        builder.AddComponentParameter(10, "Style", "padding-top:90px; padding-left:24px;");
        // Body is the routed page content supplied through LayoutComponentBase.
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(main => main.AddContent(0, Body)));
        builder.CloseComponent();
    }

    private void RenderAppBar(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<img src=\"images/logo-calsalor-branco.png\" style=\"height:40px;\">");

        builder.OpenComponent<MudSpacer>(1);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(2);
        builder.AddComponentParameter(3, "Variant", Variant.Text);
        builder.AddComponentParameter(4, "Color", Color.Inherit);
        builder.AddComponentParameter(5, "StartIcon", SairIcon);
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Sair));
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Sair")));
        builder.CloseComponent();
    }

    private void RenderMenu(RenderTreeBuilder builder)
    {
        // Only the exact string Admin selects the first menu. Any other role, including the empty
        // string left after Sair, falls through to the second menu.
        if (Session.Role == "Admin")
        {
            AddNavLink(builder, 0, "/dashboard-admin", "Dashboard");
            AddNavLink(builder, 1, "/empresas", "Conveniências");
            AddNavLink(builder, 2, "/produtos-admin", "Produtos");
            AddNavLink(builder, 3, "/clientes", "Clientes");
            AddNavLink(builder, 4, "/pedidos", "Pedidos");
            AddNavLink(builder, 5, "/mensagens", "Mensagens");
            AddNavLink(builder, 6, "/participacoes", "Participações");
            return;
        }

        // Sequence numbers 10 to 15 differ from the first block's 0 to 6, so the two branches
        // never share frame numbers.
        AddNavLink(builder, 10, "/dashboard-conveniencia", "Dashboard");
        AddNavLink(builder, 11, "/meus-pedidos", "Meus Pedidos");
        AddNavLink(builder, 12, "/produtos", "Produtos");
        AddNavLink(builder, 13, "/meu-cadastro", "Meu Cadastro");
        AddNavLink(builder, 14, "/meus-bancos", "Meus Bancos");
        AddNavLink(builder, 15, "/whatsapps", "WhatsApps");
    }

    private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string texto)
    {
        // The region isolates the inner 0 to 2 numbering from the sequence numbers the caller
        // passes.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudNavLink>(0);
        builder.AddComponentParameter(1, "Href", href);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, texto)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void Sair()
    {
        // Resets the fields on the injected service in place, and the next menu render reads these
        // cleared values.
        Session.Token = "";
        Session.Role = "";
        Session.EmpresaId = 0;

        // With forceLoad set to true, the browser does a full page load of /login instead of
        // client-side routing, which discards the current component tree.
        Navigation.NavigateTo("/login", true);
    }
}
