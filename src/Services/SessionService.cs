/*
 * Per-session login state; IsLogged holds only while Token is non-empty.
 */
namespace CalsaLor.Admin.Services;

public class SessionService
{
    public string Token { get; set; } = "";
    public int EmpresaId { get; set; }
    public string Role { get; set; } = "";

    public bool IsLogged => !string.IsNullOrEmpty(Token);
}
