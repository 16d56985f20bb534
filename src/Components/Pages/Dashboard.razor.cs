using Microsoft.AspNetCore.Components;
using CalsaLor.Admin.Components.Layouts;

namespace CalsaLor.Admin.Components.Pages;

[Layout(typeof(AdminLayout))]
[Route("/dashboard")]
public partial class Dashboard : ComponentBase
{
}
