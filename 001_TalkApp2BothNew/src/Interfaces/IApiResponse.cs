/*
 * Common result fields for API replies: a success flag, an ErrorCodes value, and server and custom
 * error text.
 */
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Interfaces
{
    /// <summary>
    /// 如果Call API時固定有副作用：Result / ErrCode的話，可以重用這個interface把這兩個屬性集中管理
    /// </summary>
    public interface IApiResponse
    {
        bool Result { get; set; }

        ErrorCodes ErrCode { get; set; }

        string ErrMsg { get; set; }

        string CustErrMsg { get; set; }
    }
}
