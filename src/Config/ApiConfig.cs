/*
 * Defines constant endpoint and image-folder URLs, all derived from one base address, so changing
 * BaseUrl moves every path.
 */
namespace CalsaLor.Admin.Config
{
    public static class ApiConfig
    {
        public const string BaseUrl = "https://api.shop.example";
        public const string ApiUrl = $"{BaseUrl}/api";
        /// <summary>
        /// Image folder URLs end with a slash, so a file name can be appended directly.
        /// </summary>
        public const string Produtos = $"{BaseUrl}/img/produtos/";
        public const string Empresas = $"{BaseUrl}/img/empresas/";
        public const string Categorias = $"{BaseUrl}/img/categorias/";
        public const string Clientes = $"{BaseUrl}/img/clientes/";
    }
}
