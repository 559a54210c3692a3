/*
 * Process states, each with a Vietnamese Description text for display.
 */
using System.ComponentModel;

namespace SollaLor.Enums
{
    public enum ProcessStatus
    {
        [Description("Đang chạy")]
        Running = 0,
        [Description("Sẵn sàng")]
        Ready = 1,
        [Description("Dừng")]
        Stop = 2
    }
}
