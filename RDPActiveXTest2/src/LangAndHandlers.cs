/*
 * Declares a three-value language enum and two callback delegate types, one carrying seven
 * connection-result arguments and one taking none.
 */
namespace RDPActiveXTest2
{
    public enum Lang
    {
        cht,
        cn,
        eng
    }

    // 回調函式
    public delegate void TestHandler(string app_cname, string server_name, int session_id, bool use_tscon, string message, string desc, bool connected);
    public delegate void UnMaskHandler();
}
