/*
 * Renders the admin dashboard page at /dashboard-admin inside AdminLayout, showing a heading and a
 * welcome line as two MudText components. When the component initializes, it checks the injected
 * session and redirects to the login page if no one is logged in.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using CalsaLor.Admin.Components.Layouts;
using CalsaLor.Admin.Services;

namespace CalsaLor.Admin.Components.Pages
{
    [Layout(typeof(AdminLayout))]
    [Route("/dashboard-admin")]
    public class DashboardAdmin : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private SessionService Session { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match each frame to its
        /// source position across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h3);
            // ChildContent is passed as a RenderFragment delegate, so its markup is built inside
            // the MudText component's own subtree.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(3, "\r\n    Dashboard Administrador\r\n");
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(4, "\r\n\r\n");

            builder.OpenComponent<MudText>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(7, "\r\n    Bem-vindo ao painel administrativo do CalsaLor.\r\n");
            }));
            builder.CloseComponent();
        }

        protected override Task OnInitializedAsync()
        {
            if (!Session.IsLogged)
            {
                // Passing true forces a full browser load of /login instead of client-side
                // routing.
                Navigation.NavigateTo("/login", true);
            }

            // Nothing is awaited, so a completed task lets the lifecycle continue without delay.
            return Task.CompletedTask;
        }
    }
}
