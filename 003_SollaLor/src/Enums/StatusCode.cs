/*
 * Result codes 0 to 16, each with a Vietnamese Description text that EnumDescConverter can read
 * for display or map back to a value. OK is 0, and every other member names a specific kind of
 * failure.
 */
using System.ComponentModel;

namespace SollaLor.Enums
{
    public enum StatusCode
    {
        /// <summary>
        /// The only success value. Every member carries its Description on the same line, and
        /// GetEnumValue can turn that text back into the member.
        /// </summary>
        [Description("Trả lại khi thành công.")] OK = 0,
        [Description("Hành động bị huỷ, thường bởi người dùng.")] CANCELLED = 1,
        [Description("Lỗi không xác định.")] UNKNOWN = 2,
        [Description("Thông số không hợp lệ.")] INVALID_ARGUMENT = 3,
        [Description("Hết thời hạn trước khi hành động hoàn thành.")] DEADLINE_EXCEEDED = 4,
        [Description("Không tìm thấy đối tượng.")] NOT_FOUND = 5,
        [Description("Đối tượng đã tồn tại.")] ALREADY_EXISTS = 6,
        [Description("Người dùng không có quyền thực hiện hành động.")] PERMISSION_DENIED = 7,
        [Description("Hết tài nguyên cho hành động.")] RESOURCE_EXHAUSTED = 8,
        [Description("Hành động đã bị từ chối vì hệ thống không ở trạng thái cần thiết để thực hiện thao tác.")] FAILED_PRECONDITION = 9,
        [Description("Hành động đã bị huỷ do sự cố hoặc lỗi.")] ABORTED = 10,
        [Description("Hành động vượt quá phạm vi hợp lệ.")] OUT_OF_RANGE = 11,
        [Description("Hành động không được thực hiện hoặc không được hỗ trợ/kích hoạt trên dịch vụ.")] UNIMPLEMENTED = 12,
        [Description("Lỗi hệ thống.")] INTERNAL = 13,
        [Description("Dịch vụ hiện không có sẵn.")] UNAVAILABLE = 14,
        [Description("Dữ liệu không thể phục hồi hoặc lỗi.")] DATA_LOSS = 15,
        /// <summary>
        /// The highest value, 16. Numbers run in steps of one from OK, with no gaps.
        /// </summary>
        [Description("Không xác thực")] UNAUTHENTICATED = 16
    }
}
