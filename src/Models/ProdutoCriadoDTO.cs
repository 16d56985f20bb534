/*
 * Reply to a product create; ProdutosAdminService.Criar reads only Id.
 */
namespace CalsaLor.Admin.Models;

public class ProdutoCriadoDto
{
    public int Id { get; set; }

    public string Mensagem { get; set; } = "";
}
