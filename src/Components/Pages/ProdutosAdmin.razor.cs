/*
 * Implements an admin page that lists products, searches them by name, creates or edits one in a
 * dialog with an optional photo, and switches products between active and inactive.
 * OnInitializedAsync checks the session, then loads products and categories from the injected
 * services; until that finishes, carregando keeps the render down to a loading panel. Row buttons
 * call Novo, Editar, ConfirmarInativacao or ReativarProduto, which set shared fields
 * (produtoAtual, produtoEditandoId, produtoParaInativar and the dialog flags). Those fields drive
 * the two dialogs, whose buttons run Salvar or InativarProduto. After each successful write the
 * whole product list is fetched again, and Salvar also renews cacheBuster so product images are
 * requested again.
 */
#pragma warning disable 1591

namespace CalsaLor.Admin.Components.Pages
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using CalsaLor.Admin.Models;
using CalsaLor.Admin.Services;
using Microsoft.AspNetCore.Components.Forms;

    [global::Microsoft.AspNetCore.Components.RouteAttribute("/produtos-admin")]
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(CalsaLor.Admin.Components.Layouts.AdminLayout))]
    public partial class ProdutosAdmin : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Rebuilds the whole page from the component's fields on every render, so any change to
        /// pesquisa, produtos, the dialog flags or the busy ids shows up on the next pass. The
        /// integer passed first to each Open and Add call is the position Blazor uses to diff one
        /// render against the next. Each must stay a fixed constant tied to its place in this
        /// method, or diffing may reuse the wrong element or component state. Event handlers are
        /// wrapped in EventCallback with this component as receiver, so the page re-renders after
        /// each handler runs, including after each await inside it.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // While carregando is true only the loading panel is emitted. The return below skips
            // the list and both dialogs, so nothing there reads produtos, categorias or
            // produtoAtual before OnInitializedAsync has filled them.
            if (carregando)
            {
                __builder.OpenComponent<global::MudBlazor.MudPaper>(0);
                __builder.AddAttribute(1, "Class", "pa-10 mt-6");
                __builder.AddAttribute(2, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<global::MudBlazor.MudStack>(3);
                    __builder2.AddAttribute(4, "AlignItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.AlignItems>>(global::MudBlazor.AlignItems.Center));
                    __builder2.AddAttribute(5, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(3));
                    __builder2.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<global::MudBlazor.MudProgressCircular>(7);
                        __builder3.AddAttribute(8, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
                        __builder3.AddAttribute(9, "Indeterminate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder3.AddAttribute(10, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Large));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(11, "\r\n\r\n            ");
                        __builder3.OpenComponent<global::MudBlazor.MudText>(12);
                        __builder3.AddAttribute(13, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h5));
                        __builder3.AddAttribute(14, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(15, "\r\n                📦 Produtos\r\n            ");
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(16, "\r\n\r\n            ");
                        __builder3.OpenComponent<global::MudBlazor.MudText>(17);
                        __builder3.AddAttribute(18, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.subtitle1));
                        __builder3.AddAttribute(19, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(20, "\r\n                Carregando produtos...\r\n            ");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                // Leaving here means the heading, search box, list and dialogs do not exist in the
                // tree at all during loading, not just hidden.
                return;
            }
            __builder.OpenComponent<global::MudBlazor.MudText>(21);
            __builder.AddAttribute(22, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h4));
            __builder.AddAttribute(23, "Class", "mb-4");
            __builder.AddAttribute(24, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(25, "\r\n\r\n    📦 Produtos\r\n\r\n");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(26, "\r\n\r\n");
            // Opens the create dialog through Novo, which resets the form buffer and selected
            // photo before making the dialog visible.
            __builder.OpenComponent<global::MudBlazor.MudButton>(27);
            __builder.AddAttribute(28, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Filled));
            __builder.AddAttribute(29, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
            __builder.AddAttribute(30, "Class", "mb-4");
            __builder.AddAttribute(31, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                  Novo
            )));
            __builder.AddAttribute(32, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(33, "\r\n\r\n    Novo Produto\r\n\r\n");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(34, "\r\n\r\n");
            __builder.OpenComponent<global::MudBlazor.MudTextField<System.String>>(35);
            __builder.AddAttribute(36, "Label", "Pesquisar Produto");
            __builder.AddAttribute(37, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
            __builder.AddAttribute(38, "Class", "mb-4");
            // Two-way binding on pesquisa: the ValueChanged callback below writes the typed text
            // into the field and the re-render that follows re-evaluates produtosFiltrados.
            __builder.AddAttribute(39, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(
                                pesquisa
            ));
            // The assignment lambda is the only place pesquisa changes, so the filter reacts only
            // to this box.
            __builder.AddAttribute(40, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => pesquisa = __value, pesquisa))));
            __builder.CloseComponent();
            __builder.AddMarkupContent(41, "\r\n\r\n");
            __builder.OpenComponent<global::MudBlazor.MudPaper>(42);
            __builder.AddAttribute(43, "Class", "pa-4");
            __builder.AddAttribute(44, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
 // produtosFiltrados is a deferred LINQ query, so this loop re-runs the filter over the full
 // produtos list on every render rather than reading a cached result. An empty match renders an
 // empty paper with no message.
 foreach (var produto in produtosFiltrados)
{
                __builder2.OpenComponent<global::MudBlazor.MudPaper>(45);
                __builder2.AddAttribute(46, "Class", "pa-4 mb-2");
                __builder2.AddAttribute(47, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2));
                __builder2.AddAttribute(48, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::MudBlazor.MudGrid>(49);
                    __builder3.AddAttribute(50, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::MudBlazor.MudItem>(51);
                        // On medium screens the three items take 2, 7 and 3 of the grid's 12
                        // columns, filling one row. On extra-small screens each takes all 12 and
                        // they stack vertically.
                        __builder4.AddAttribute(52, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                        __builder4.AddAttribute(53, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(2));
                        __builder4.AddAttribute(54, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenElement(55, "img");
                            // The image address is built from the product Id as the file name plus
                            // a v query value taken from cacheBuster. Because Salvar and
                            // OnInitializedAsync set cacheBuster to fresh ticks, the URL text
                            // changes after those calls and the browser asks for the picture again
                            // instead of showing a cached one.
                            __builder5.AddAttribute(56, "src", 
                                                 $"https://api.loja.example/img/produtos/{produto.Id}.jpg?v={cacheBuster}"
                            );
                            __builder5.AddAttribute(57, "style", "max-width:80px;");
                            __builder5.CloseElement();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(58, "\r\n\r\n                ");
                        __builder4.OpenComponent<global::MudBlazor.MudItem>(59);
                        __builder4.AddAttribute(60, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                        __builder4.AddAttribute(61, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(7));
                        __builder4.AddAttribute(62, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::MudBlazor.MudText>(63);
                            __builder5.AddAttribute(64, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h6));
                            __builder5.AddAttribute(65, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                // Nome, Id, GTIN13 and CategoriaProduto come straight from the
                                // list item returned by the service. The category shown is the
                                // name on the list DTO, not looked up in categorias.
                                __builder6.AddContent(66, 
                                 produto.Nome
                                );
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(67, "\r\n\r\n                    ");
                            __builder5.OpenComponent<global::MudBlazor.MudText>(68);
                            __builder5.AddAttribute(69, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Secondary));
                            __builder5.AddAttribute(70, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddMarkupContent(71, "\r\n                        ID: ");
                                __builder6.AddContent(72, 
                                           produto.Id
                                );
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(73, "\r\n\r\n                    ");
                            __builder5.OpenComponent<global::MudBlazor.MudText>(74);
                            __builder5.AddAttribute(75, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddMarkupContent(76, "\r\n                        GTIN13: ");
                                __builder6.AddContent(77, 
                                             produto.GTIN13
                                );
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(78, "\r\n\r\n                    ");
                            __builder5.OpenComponent<global::MudBlazor.MudText>(79);
                            __builder5.AddAttribute(80, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddMarkupContent(81, "\r\n                        Categoria: ");
                                __builder6.AddContent(82, 
                                              produto.CategoriaProduto
                                );
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(83, "\r\n\r\n                ");
                        __builder4.OpenComponent<global::MudBlazor.MudItem>(84);
                        __builder4.AddAttribute(85, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                        __builder4.AddAttribute(86, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(3));
                        __builder4.AddAttribute(87, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::MudBlazor.MudChip<System.String>>(88);
                            // Chip color and label below both derive from Ativo: true gives
                            // Success with Ativo, false gives Error with Inativo.
                            __builder5.AddAttribute(89, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.Color>>(
                                       produto.Ativo
                                       ? global::MudBlazor.Color.Success
                                       : global::MudBlazor.Color.Error
                            ));
                            __builder5.AddAttribute(90, "Class", "mb-2");
                            __builder5.AddAttribute(91, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddContent(92, 
                                  produto.Ativo ? "Ativo" : "Inativo"
                                );
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(93, "\r\n\r\n                    <br>\r\n\r\n                    ");
                            __builder5.OpenComponent<global::MudBlazor.MudButton>(94);
                            __builder5.AddAttribute(95, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                            __builder5.AddAttribute(96, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Primary));
                            __builder5.AddAttribute(97, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                            __builder5.AddAttribute(98, "Class", "mr-2");
                            // The lambda captures this iteration's produto; a foreach variable is
                            // a fresh variable per iteration in C#, so each row's button passes
                            // its own product to Editar.
                            __builder5.AddAttribute(99, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                       () => Editar(produto)
                            )));
                            __builder5.AddAttribute(100, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddMarkupContent(101, "\r\n                        Editar\r\n                    ");
                            }
                            ));
                            __builder5.CloseComponent();
                     // Active products get an Inativar button that only opens the confirmation
                     // dialog. Inactive products get a Reativar button that calls the service
                     // directly, with no confirmation step.
                     if (produto.Ativo)
                    {
                            // Clicking passes the row's product to ConfirmarInativacao, which
                            // stores it for the confirmation dialog further down.
                            __builder5.OpenComponent<global::MudBlazor.MudButton>(102);
                            __builder5.AddAttribute(103, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                            __builder5.AddAttribute(104, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
                            __builder5.AddAttribute(105, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                            __builder5.AddAttribute(106, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                       () => ConfirmarInativacao(produto)
                            )));
                            __builder5.AddAttribute(107, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.AddMarkupContent(108, "\r\n\r\n                            Inativar\r\n\r\n                        ");
                            }
                            ));
                            __builder5.CloseComponent();
                    }
                    else
                    {
                            // The Reativar button for inactive rows; its disabled state and label
                            // depend on whether this row is the one being reactivated.
                            __builder5.OpenComponent<global::MudBlazor.MudButton>(109);
                            __builder5.AddAttribute(110, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                            __builder5.AddAttribute(111, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
                            __builder5.AddAttribute(112, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                            // Only the row whose Id equals produtoReativandoId is disabled. Zero
                            // means no reactivation is running, so with produtoReativandoId at 0
                            // every row is enabled, assuming no product uses Id 0.
                            __builder5.AddAttribute(113, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                                       produtoReativandoId == produto.Id
                            ));
                            __builder5.AddAttribute(114, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                       () => ReativarProduto(produto)
                            )));
                            __builder5.AddAttribute(115, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                         // Same comparison as the disabled flag, so the row that is locked is also
                         // the one showing the spinner and the busy text.
                         if (produtoReativandoId == produto.Id)
                        {
                                __builder6.OpenComponent<global::MudBlazor.MudProgressCircular>(116);
                                __builder6.AddAttribute(117, "Indeterminate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                                __builder6.AddAttribute(118, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                                __builder6.AddAttribute(119, "Class", "mr-2");
                                __builder6.CloseComponent();
                                __builder6.AddMarkupContent(120, "<span>Reativando...</span>");
                        }
                        else
                        {
                                __builder6.AddMarkupContent(121, "<span>Reativar</span>");
                        }
                            }
                            ));
                            __builder5.CloseComponent();
                    }
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
}
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(122, "\r\n\r\n");
            // Create and edit dialog. Visible reads dialogAberto and VisibleChanged writes it
            // back, so the dialog closing itself also updates the field that Novo, Editar and
            // Salvar use.
            __builder.OpenComponent<global::MudBlazor.MudDialog>(123);
            __builder.AddAttribute(124, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                   dialogAberto
            ));
            __builder.AddAttribute(125, "VisibleChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => dialogAberto = __value, dialogAberto))));
            __builder.AddAttribute(126, "DialogContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudTextField<System.String>>(127);
                __builder2.AddAttribute(128, "Label", "Nome");
                __builder2.AddAttribute(129, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                __builder2.AddAttribute(130, "Class", "mb-4");
                // Every field in this dialog binds to produtoAtual, a fresh object made by Novo or
                // Editar. Typing therefore never changes the matching item in produtos; the list
                // only changes when Salvar reloads it.
                __builder2.AddAttribute(131, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(
                                produtoAtual.Nome
                ));
                __builder2.AddAttribute(132, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => produtoAtual.Nome = __value, produtoAtual.Nome))));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(133, "\r\n\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudTextField<System.String>>(134);
                __builder2.AddAttribute(135, "Label", "GTIN13");
                __builder2.AddAttribute(136, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                __builder2.AddAttribute(137, "Class", "mb-4");
                __builder2.AddAttribute(138, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(
                                produtoAtual.GTIN13
                ));
                __builder2.AddAttribute(139, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => produtoAtual.GTIN13 = __value, produtoAtual.GTIN13))));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(140, "\r\n\r\n        ");
                // The select holds a category id, not a name. Its options are built from
                // categorias, so if that list is empty no category can be picked and the value
                // stays whatever produtoAtual already holds.
                __builder2.OpenComponent<global::MudBlazor.MudSelect<System.Int32>>(141);
                __builder2.AddAttribute(142, "Label", "Categoria");
                __builder2.AddAttribute(143, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
                __builder2.AddAttribute(144, "Class", "mb-4");
                __builder2.AddAttribute(145, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(
                                produtoAtual.CategoriaProdutoId
                ));
                __builder2.AddAttribute(146, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Int32>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Int32>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => produtoAtual.CategoriaProdutoId = __value, produtoAtual.CategoriaProdutoId))));
                __builder2.AddAttribute(147, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
             foreach (var categoria in categorias)
            {
                    // Each option's value is the category Id and its visible text is the category
                    // Nome.
                    __builder3.OpenComponent<global::MudBlazor.MudSelectItem<System.Int32>>(148);
                    __builder3.AddAttribute(149, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(
                                  categoria.Id
                    ));
                    __builder3.AddAttribute(150, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(151, 
                                                categoria.Nome
                        );
                    }
                    ));
                    __builder3.CloseComponent();
            }
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(152, "\r\n\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudText>(153);
                __builder2.AddAttribute(154, "Class", "mt-4 mb-2");
                __builder2.AddAttribute(155, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(156, "\r\n\r\n            📷 Foto do Produto\r\n\r\n        ");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(157, "\r\n\r\n        ");
                // Choosing a file only stores a reference through SelecionarFoto. Nothing is read
                // or sent until Salvar calls UploadFoto with it.
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputFile>(158);
                __builder2.AddAttribute(159, "OnChange", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>(this, 
                             SelecionarFoto
                )));
                __builder2.CloseComponent();
         // Shows the chosen file name only after a selection. Novo and Editar set fotoSelecionada
         // to null, so each opening of the dialog starts with no photo shown.
         if (fotoSelecionada != null)
        {
                    __builder2.OpenComponent<global::MudBlazor.MudText>(160);
                    __builder2.AddAttribute(161, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
                    __builder2.AddAttribute(162, "Class", "mt-2");
                    __builder2.AddAttribute(163, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddMarkupContent(164, "\r\n\r\n                ✅ ");
                        __builder3.AddContent(165, 
                     fotoSelecionada.Name
                        );
                    }
                    ));
                    __builder2.CloseComponent();
        }
                // New products start with this box ticked because Novo sets Ativo to true. Editing
                // copies the row's current Ativo value.
                __builder2.OpenComponent<global::MudBlazor.MudCheckBox<System.Boolean>>(166);
                __builder2.AddAttribute(167, "Label", "Produto Ativo");
                __builder2.AddAttribute(168, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(
                                  produtoAtual.Ativo
                ));
                __builder2.AddAttribute(169, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => produtoAtual.Ativo = __value, produtoAtual.Ativo))));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(170, "DialogActions", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudButton>(171);
                __builder2.AddAttribute(172, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Success));
                // Both Salvar and Cancelar are disabled while salvando is true. This stops a
                // second save from starting and stops the dialog from closing from here during
                // one; salvando is reset in the finally block of Salvar.
                __builder2.AddAttribute(173, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                           salvando
                ));
                __builder2.AddAttribute(174, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                               Salvar
                )));
                __builder2.AddAttribute(175, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                 // The save button's label switches between a spinner with the busy text and the
                 // plain label, following salvando on each render.
                 if (salvando)
                {
                        __builder3.OpenComponent<global::MudBlazor.MudProgressCircular>(176);
                        __builder3.AddAttribute(177, "Indeterminate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder3.AddAttribute(178, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                        __builder3.AddAttribute(179, "Class", "mr-2");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(180, "\r\n                ");
                        __builder3.AddMarkupContent(181, "<span>Salvando...</span>");
                }
                else
                {
                        __builder3.AddMarkupContent(182, "<span>Salvar</span>");
                }
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(183, "\r\n\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudButton>(184);
                __builder2.AddAttribute(185, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
                __builder2.AddAttribute(186, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                           salvando
                ));
                // Cancelar only hides the dialog. produtoAtual, produtoEditandoId and
                // fotoSelecionada keep their values until the next Novo or Editar replaces them.
                __builder2.AddAttribute(187, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                               () => dialogAberto = false
                )));
                __builder2.AddAttribute(188, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(189, "\r\n            Cancelar\r\n        ");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(190, "\r\n\r\n");
            // Confirmation dialog for inactivation, shown through dialogInativarAberto, which
            // ConfirmarInativacao sets and a successful InativarProduto clears.
            __builder.OpenComponent<global::MudBlazor.MudDialog>(191);
            __builder.AddAttribute(192, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                   dialogInativarAberto
            ));
            __builder.AddAttribute(193, "VisibleChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => dialogInativarAberto = __value, dialogInativarAberto))));
            __builder.AddAttribute(194, "DialogContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudText>(195);
                __builder2.AddAttribute(196, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h6));
                __builder2.AddAttribute(197, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(198, "\r\n            Deseja realmente inativar este produto?\r\n        ");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(199, "\r\n\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudText>(200);
                __builder2.AddAttribute(201, "Class", "mt-2");
                __builder2.AddAttribute(202, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // The null-conditional lets this render an empty text when no product has been
                    // chosen yet; this markup is rendered even while the dialog is hidden.
                    __builder3.AddContent(203, 
                     produtoParaInativar?.Nome
                    );
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(204, "DialogActions", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudButton>(205);
                __builder2.AddAttribute(206, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
                // When produtoParaInativar is null the right side is a null int?, which never
                // equals an int, so the button stays enabled. Example: with produtoInativandoId 0
                // and the chosen product's Id 7 the result is false and the button is enabled;
                // during the call both are 7, so it becomes true.
                __builder2.AddAttribute(207, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                           produtoInativandoId == produtoParaInativar?.Id
                ));
                // Runs InativarProduto, which works on produtoParaInativar rather than on a
                // parameter, so it acts on whatever product the last ConfirmarInativacao stored.
                __builder2.AddAttribute(208, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                          InativarProduto
                )));
                __builder2.AddAttribute(209, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                 // Same test as the disabled flag, so the spinner appears exactly while the
                 // buttons are locked.
                 if (produtoInativandoId == produtoParaInativar?.Id)
                {
                        __builder3.OpenComponent<global::MudBlazor.MudProgressCircular>(210);
                        __builder3.AddAttribute(211, "Indeterminate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder3.AddAttribute(212, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                        __builder3.AddAttribute(213, "Class", "mr-2");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(214, "<span>Inativando...</span>");
                }
                else
                {
                        __builder3.AddMarkupContent(215, "<span>Sim</span>");
                }
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(216, "\r\n\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudButton>(217);
                __builder2.AddAttribute(218, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Primary));
                // The Não button is locked by the same test, so the dialog cannot be dismissed
                // from here while inactivation runs.
                __builder2.AddAttribute(219, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(
                           produtoInativandoId == produtoParaInativar?.Id
                ));
                // Closing here leaves produtoParaInativar set; the next ConfirmarInativacao
                // overwrites it.
                __builder2.AddAttribute(220, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
                                     () => dialogInativarAberto = false
                )));
                __builder2.AddAttribute(221, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(222, "\r\n\r\n            Não\r\n\r\n        ");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998

    /// <summary>
    /// Injected services, set by the framework before OnInitializedAsync runs.
    /// CategoriasProdutosService supplies the category list for the select.
    /// </summary>
    [Inject]
    private CategoriasProdutosService CategoriasProdutosService { get; set; }

    /// <summary>
    /// Used only to send a visitor without a session to the login page.
    /// </summary>
    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Its IsLogged flag is the only check done before any data is loaded.
    /// </summary>
    [Inject]
    private SessionService Session { get; set; }

    /// <summary>
    /// Shows the success and error messages after writes.
    /// </summary>
    [Inject]
    private ISnackbar Snackbar { get; set; }

    /// <summary>
    /// Handles every product read and write: list, create, update, photo upload, inactivate and
    /// reactivate.
    /// </summary>
    [Inject]
    private ProdutosAdminService ProdutosAdminService { get; set; }

    /// <summary>
    /// Case-insensitive substring match of pesquisa against each product's Nome. An empty or
    /// whitespace-only pesquisa keeps every product. Example: pesquisa "AZU" keeps a product named
    /// "Sapato azul" and drops "Sapato preto". The comparison is ordinal, so letters are matched by
    /// code after case folding; an accented letter does not match its plain form.
    /// </summary>
    IEnumerable<ProdutoAdminDto> produtosFiltrados =>
        produtos.Where(x =>
            string.IsNullOrWhiteSpace(pesquisa)
            || x.Nome.Contains(pesquisa, StringComparison.OrdinalIgnoreCase)
        );

    /// <summary>
    /// Always replaced as a whole by the result of ObterProdutos, never edited in place, so the
    /// list on screen is exactly the last server response.
    /// </summary>
    List<ProdutoAdminDto> produtos = new();
    /// <summary>
    /// Filled once in OnInitializedAsync and not reloaded afterwards, so categories added elsewhere
    /// appear only after the page initializes again.
    /// </summary>
    List<CategoriaProdutoDto> categorias = new();

    /// <summary>
    /// Starts true so the first render, which can happen before the awaits in OnInitializedAsync
    /// finish, shows the loading panel.
    /// </summary>
    bool carregando = true;

    /// <summary>
    /// Form buffer for the create and edit dialog; its fields are sent to Criar or Atualizar by
    /// Salvar.
    /// </summary>
    ProdutoAdminCadastroDto produtoAtual = new();

    /// <summary>
    /// Initialized to an empty string so the filter starts by showing everything.
    /// </summary>
    string pesquisa = "";

    /// <summary>
    /// Holds the tick count of the current time; its only use is the v query value on product image
    /// URLs.
    /// </summary>
    long cacheBuster = DateTime.Now.Ticks;

    /// <summary>
    /// Runs once when the page is created. The session check comes first, so no service call is
    /// made for a visitor without a session. Products, then categories, are loaded one after the
    /// other, and the loading panel stays up until both have returned.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!Session.IsLogged)
        {
            // Passing true asks for a full browser load of the login page rather than an in-app
            // route change. The return then leaves carregando true, so only the loading panel
            // renders until the browser leaves.
            Navigation.NavigateTo("/login", true);
            return;
        }

        carregando = true;

        // The list arrives before categories, but nothing is shown from it yet because carregando
        // is still true.
        produtos = await ProdutosAdminService.ObterProdutos();

        // Renewed right after the list arrives, so images are requested with a fresh v value for
        // this page visit.
        cacheBuster = DateTime.Now.Ticks;

        categorias =
            await CategoriasProdutosService.ObterCategorias();

        // Clearing the flag lets the next render, which the framework performs once this method
        // completes, show the list and dialogs.
        carregando = false;
    }

    /// <summary>
    /// Prepares create mode. Setting produtoEditandoId to 0 makes Salvar call Criar, clearing
    /// fotoSelecionada drops any file picked earlier, and a brand-new DTO with Ativo true replaces
    /// whatever the last edit left behind.
    /// </summary>
    void Novo()
    {
        produtoEditandoId = 0;

        fotoSelecionada = null;

        produtoAtual = new ProdutoAdminCadastroDto
        {
            Ativo = true
        };

        dialogAberto = true;
    }

    /// <summary>
    /// Prepares edit mode for the given row. The id goes into produtoEditandoId so Salvar calls
    /// Atualizar for it, and the row's fields are copied into a new DTO so typing in the dialog
    /// does not alter the list item on screen.
    /// </summary>
    void Editar(ProdutoAdminDto produto)
    {
        produtoEditandoId = produto.Id;

        // Clears any photo picked in an earlier dialog session, so Salvar uploads only a file
        // chosen while editing this product.
        fotoSelecionada = null;

        // Foto is copied along with the editable fields, so the update sends the row's current
        // Foto value back unchanged unless other code alters it.
        produtoAtual = new ProdutoAdminCadastroDto
        {
            Nome = produto.Nome,
            GTIN13 = produto.GTIN13,
            CategoriaProdutoId = produto.CategoriaProdutoId,
            Ativo = produto.Ativo,
            Foto = produto.Foto
        };

        dialogAberto = true;
    }

    /// <summary>
    /// Saves the dialog contents. Zero in produtoEditandoId means create, any other value means
    /// update that id. If any awaited call throws, the error is shown instead: the dialog stays
    /// open with the entered data, no success message is shown, and the list is not reloaded.
    /// The finally block still clears salvando so the buttons become usable again.
    /// </summary>
    async Task Salvar()
    {
        try
        {
            // Set inside the try, so the finally block below resets it on every path, including
            // when the first service call throws.
            salvando = true;

            if (produtoEditandoId == 0)
            {
                // Criar returns the new product's id, which both the photo upload and later saves
                // need.
                var id =
                    await ProdutosAdminService.Criar(produtoAtual);

                // From here on the dialog edits the created product, so saving again after a
                // failed photo upload updates it instead of creating a second one.
                produtoEditandoId = id;

                // The photo is uploaded as a separate call after the product exists, using the id
                // just returned.
                if (fotoSelecionada != null)
                {
                    await ProdutosAdminService.UploadFoto(
                        id,
                        fotoSelecionada);
                }

                Snackbar.Add(
                    "Produto cadastrado com sucesso!",
                    Severity.Success);
            }
            else
            {
                // Update sends the whole buffer for the id chosen in Editar, or for the id stored
                // after a create in this same dialog session.
                await ProdutosAdminService.Atualizar(
                    produtoEditandoId,
                    produtoAtual);

                if (fotoSelecionada != null)
                {
                    await ProdutosAdminService.UploadFoto(
                        produtoEditandoId,
                        fotoSelecionada);
                }

                Snackbar.Add(
                    "Produto atualizado com sucesso!",
                    Severity.Success);
            }

            // The dialog is closed only after the write and optional upload succeeded. The list
            // reload comes after this line, so if ObterProdutos throws, the dialog is already
            // closed when the error message appears.
            dialogAberto = false;

            // Reloads the full list so the new or changed product, including its active state and
            // category name, comes from the service rather than from local data.
            produtos =
                await ProdutosAdminService.ObterProdutos();

            // New ticks change every image URL, so a newly uploaded photo is fetched instead of
            // the cached one.
            cacheBuster = DateTime.Now.Ticks;
        }
        catch (Exception ex)
        {
            // A photo over the size limit throws here too; the dialog stays open for another try.
            Snackbar.Add(
                "Erro ao salvar: " + ex.Message,
                Severity.Error);
        }
        finally
        {
            salvando = false;
        }
    }

    /// <summary>
    /// Only records which product to inactivate and opens the confirmation dialog. The service is
    /// called later, from InativarProduto.
    /// </summary>
    void ConfirmarInativacao(ProdutoAdminDto produto)
    {
        // InativarProduto and the dialog both read this field, so it must be set before the dialog
        // is shown.
        produtoParaInativar = produto;
        dialogInativarAberto = true;
    }

    /// <summary>
    /// Inactivates the product stored by ConfirmarInativacao. The null guard covers a click when no
    /// product was ever chosen. Steps run in order: mark busy, call Inativar, reload the list,
    /// close the dialog, show the message. There is no catch here, so if a call throws, the dialog
    /// stays open and no message is added, while the finally block still clears the busy id.
    /// </summary>
    async Task InativarProduto()
    {
        if (produtoParaInativar == null)
            return;

        try
        {
            // Setting this id makes the confirmation buttons disabled and the spinner visible,
            // since both compare it with produtoParaInativar's Id.
            produtoInativandoId =
                produtoParaInativar.Id;

            await ProdutosAdminService.Inativar(
                produtoParaInativar.Id);

            produtos =
                await ProdutosAdminService.ObterProdutos();

            // The dialog closes only after the reload returns, so the refreshed row, now with a
            // Reativar button, is in place when it disappears.
            dialogInativarAberto = false;

            Snackbar.Add(
                "Produto inativado com sucesso!",
                Severity.Success);
        }
        finally
        {
            // Resetting to 0 re-enables the dialog buttons, which compare this value with the
            // chosen product's Id.
            produtoInativandoId = 0;
        }
    }

    /// <summary>
    /// Reactivates a product straight from its row, without confirmation. The row's id is stored
    /// first so that only its button shows the spinner and is disabled. Then the service call and a
    /// full list reload run, and a success message is shown. There is no catch, so a thrown
    /// exception skips the message, while finally still clears the busy id.
    /// </summary>
    async Task ReativarProduto(
        ProdutoAdminDto produto)
    {
        try
        {
            produtoReativandoId = produto.Id;

            await ProdutosAdminService.Reativar(
                produto.Id);

            // After the reload the row shows Ativo and an Inativar button, because both depend on
            // the new Ativo value from the service.
            produtos =
                await ProdutosAdminService.ObterProdutos();

            Snackbar.Add(
                "Produto reativado com sucesso!",
                Severity.Success);
        }
        finally
        {
            // Back to 0 so no row matches and every Reativar button is enabled again.
            produtoReativandoId = 0;
        }
    }

    /// <summary>
    /// Zero means the dialog is creating a product; any other value is the id Salvar updates. Set
    /// by Novo, Editar and by Salvar after a successful Criar.
    /// </summary>
    int produtoEditandoId = 0;

    /// <summary>
    /// Product chosen for inactivation; null until the first ConfirmarInativacao, and not cleared
    /// after a successful inactivation.
    /// </summary>
    ProdutoAdminDto? produtoParaInativar = null;

    /// <summary>
    /// Bound to the confirmation dialog's visibility in both directions.
    /// </summary>
    bool dialogInativarAberto = false;

    /// <summary>
    /// Id of the product whose inactivation is running, or 0 when none is running.
    /// </summary>
    int produtoInativandoId = 0;

    /// <summary>
    /// Id of the product whose reactivation is running, or 0 when none is running; compared per row
    /// in the list.
    /// </summary>
    int produtoReativandoId = 0;

    /// <summary>
    /// File picked in the dialog, or null. Salvar uploads it only when it is not null, after the
    /// product has been created or updated.
    /// </summary>
    IBrowserFile? fotoSelecionada;

    /// <summary>
    /// Keeps only the file reference from the change event; each new pick replaces the previous
    /// one, and nothing is uploaded here.
    /// </summary>
    void SelecionarFoto(
        InputFileChangeEventArgs e)
    {
        fotoSelecionada = e.File;
    }

    /// <summary>
    /// Bound to the create and edit dialog's visibility; set by Novo and Editar, cleared by
    /// Cancelar or a successful Salvar.
    /// </summary>
    bool dialogAberto = false;

    /// <summary>
    /// True only while Salvar runs; it locks both dialog buttons and switches the save label to the
    /// spinner.
    /// </summary>
    bool salvando = false;

    }
}
#pragma warning restore 1591
