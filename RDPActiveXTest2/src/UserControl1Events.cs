/*
 * Defines a dispatch-only COM interface of five event methods, where four share TestHandler's
 * seven connection arguments and onUnMask matches the parameterless UnMaskHandler.
 */
using System;
using System.Runtime.InteropServices;

namespace RDPActiveXTest2
{
    /// <summary>
    /// The fixed GUID identifies this interface to COM, so changing it breaks clients already bound
    /// to it.
    /// </summary>
    [Guid("90434364-2111-45FD-8113-C484C212C578")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface UserControl1Events
    {
        /// <summary>
        /// Late-bound callers reach members by these DispIds rather than by name, so renumbering
        /// them changes which handler a call lands on.
        /// </summary>
        [DispId(0)]
        void testEvent(string app_cname, string server_name, int session_id, bool use_tscon, string message, string desc, bool connected);

        [DispId(1)]
        void onResult(string app_cname, string server_name, int session_id, bool use_tscon, string message, string desc, bool connected);

        [DispId(2)]
        void onDiscon(string app_cname, string server_name, int session_id, bool use_tscon, string message, string desc, bool connected);

        [DispId(3)]
        void onError(string app_cname, string server_name, int session_id, bool use_tscon, string message, string desc, bool connected);

        [DispId(4)]
        void onUnMask();
    }
}
