/*
 * Ways of authenticating, each with a Vietnamese Description text for display.
 */
using System.ComponentModel;

namespace SollaLor.Enums
{
    public enum AuthenticationMethod
    {
        [Description("Xác thực local tại AP - Cotroller")]
        standard = 0,
        [Description("Xác thực qua Api")]
        api = 1,
        [Description("Xác thực qua Radius")]
        radius = 2
    }
}
