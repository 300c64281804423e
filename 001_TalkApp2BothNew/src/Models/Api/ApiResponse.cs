/*
 * Generic response that carries only the IApiResponse members: success flag, error code and the
 * two error message strings.
 */
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models.Api
{
    public class ApiResponse : IApiResponse
    {
        public bool Result { get; set; }

        public ErrorCodes ErrCode { get; set; }

        public string ErrMsg { get; set; }

        public string CustErrMsg { get; set; }
    }
}
