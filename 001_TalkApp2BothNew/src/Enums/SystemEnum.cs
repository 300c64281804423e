/*
 * Shared enums for the app: comparison operators with their symbols, status bar and title icon
 * styles, page targets, sort order, message type and sender, error codes, auction label states,
 * order actions and error page kinds. Several carry explicit numeric values that other code
 * compares against, so those values should stay fixed.
 */
namespace TalkApp2BothNew.Enums
{
    /// <summary>
    /// 比較運算元
    /// </summary>
    public enum ComparisonOperators
    {
        NotEqual,
        Equal    ,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual
    }

    public static class ComparisonOperatorExtensions
    {
        /// <summary>
        /// Turns an operator into its symbol, with "&lt;&gt;" for not-equal as in SQL. An integer
        /// cast to ComparisonOperators that matches no member falls through to the empty string.
        /// </summary>
        public static string Sign(this ComparisonOperators op)
        {
            switch (op)
            {
                case ComparisonOperators.NotEqual:
                    return "<>";
                case ComparisonOperators.Equal:
                    return "=";
                case ComparisonOperators.GreaterThan:
                    return ">";
                case ComparisonOperators.GreaterThanEqual:
                    return ">=";
                case ComparisonOperators.LessThan:
                    return "<";
                case ComparisonOperators.LessThanEqual:
                    return "<=";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// 狀態列文字樣式，由於多數頁面背景顏色均為灰白背景，因此本enum預設為Light(灰白文字)
    /// </summary>
    public enum StatusBarTextEnum
    {
        Light,  //等同Light Content 
        Dark    //等同Default
    }

    /// <summary>
    /// 顯示在頁面左上角的按鈕，MainPage預設樣式屬於MenuIcon，其餘頁面均為BackIcon
    /// </summary>
    public enum TitleLeftIconEnum
    {
        MenuIcon, //漢堡
        BackIcon  //返回
    }

    public enum NavigatePageEnum
    {
        MainPage,
        ArticlesPage,
        ArticlePage,
        ErrorPage
    }

    /// <summary>
    /// 排序方式
    /// </summary>
    public enum OrderBy
    {
        /// <summary>
        /// Numbering starts at 1, so default(OrderBy), which is 0, matches neither member.
        /// </summary>
        Ascending = 1,  //遞增
        Descending = 2  //遞減
    }

    public enum MsgType : byte
    {
        純文字 = 1,
        圖片 = 2,
        表情包 = 3
    }

    public enum MsgFrom : byte
    {
        /// <summary>
        /// 會員 is 255 instead of following 1 and 2; the OnlineMessage converters compare against
        /// this member to choose the member-side styling.
        /// </summary>
        會員 = 0xFF,
        總管理人員 = 1,
        編輯 = 2
    }

    public enum ErrorCodes
    {
        /// <summary>
        /// Starts at 0 and later members number themselves by position, so inserting or reordering
        /// a member changes the value of every member after it.
        /// </summary>
        Para_NoAction = 0,  //Action不存在
        Para_TimeStampOver,
        Para_Incompatible,
        Para_NoBody,
        Para_BodyIncompatible,
        ProcException,
        ProcFail,
        DbError,
        NetworkNotConnected,    //網路未連線(App端使用)
        NoData,                 //查無資料               
        PasswordIncorrect,      //原密碼不正確
        OverErrorCnt,           //錯誤超出次數
        MemberEMailExist,       //會員信箱已被使用
    }

    public enum TsAuctionLabelType
    {
        尚未開始 = 0,
        競標中 = 1,
        競標結束 = 2,
        競標售出 = 3,
        流標 = 4,
        順位等待 = 5,
        待繳款 = 6,
        已得標 = 7,
        落選競標 = 8,
        錯過競標 = 9,
        被凍結 = 10,
        無人付款 = 11,
        /// <summary>
        /// int.MaxValue keeps the unknown state apart from the numbered range 0 to 11.
        /// </summary>
        未知 = int.MaxValue
    }

    public enum ShoppingOrderActionEnum
    {
        DlvyRec,                //宅配建議
        Inquiry,                //線上詢價
        PayDeadlineNotify    //繳款截止通知
    }

    /// <summary>
    /// API回傳的錯誤訊息以Server為主，ErrorPageKindEnum以App為準，用來區分網絡錯誤、狀態碼、API回傳成功但Result是Fail等等
    /// 須注意自定義的內容不能跟ErrorCodes重複
    /// </summary>
    public enum ErrorPageKindEnum
    {
        ApiFail,              
        NetworkNotConnected,
        ParameterError,
        SystemExecption
    }
}
