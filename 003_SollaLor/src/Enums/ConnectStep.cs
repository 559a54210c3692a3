/*
 * Connection steps numbered 0 to 3 in declared order.
 */
namespace SollaLor.Enums
{
    public enum ConnectStep
    {
        GetContent = 0,
        Login = 1,
        Event = 2,
        Welcome = 3,
    }
}
