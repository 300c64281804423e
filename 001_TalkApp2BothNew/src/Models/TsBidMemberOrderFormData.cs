/*
 * Data for the winning bidder's order form. It carries the auction and price details, the member's
 * bid and total, the payment window and methods, default buyer details, and a result status with
 * system and customer messages.
 */
using System.Collections.Generic;

namespace TalkApp2BothNew.Models
{
    public class TsBidMemberOrderFormData
    {
        public int AuctionID { get; set; }
        public int SupplierID { get; set; }

        /// <summary>
        /// The commission rate is a double, separate from the integer prices.
        /// </summary>
        public double PlatformCommissionPercent { get; set; }


        public string AuctionName { get; set; }

        public string AuctionPic { get; set; }

        public string AuctionIntro { get; set; }

        public string AuctionDesc { get; set; }

        public int ReservePrice { get; set; }

        public int Freight { get; set; }

        public int? HammerPrice { get; set; }

        public int? RelProdID { get; set; }


        #region 使用者競標資訊。
        public int MemberID { get; set; }

        public int LastBidPrice { get; set; }

        /// <summary>
        /// Total is supplied as a value and is not computed here from LastBidPrice and Freight.
        /// </summary>
        public int Total { get; set; }
        #endregion

        public string RelOrderID { get; set; }

        public System.DateTime PayBgTime { get; set; }

        public System.DateTime PayEndTime { get; set; }

        public List<PaymentMethodInfo> AvailablePaymentMethods { get; set; }


        #region 一
        /// <summary>
        /// These defaults prefill the buyer fields on the form.
        /// </summary>
        public string DefaultBuyerName { get; set; }
        public string DefaultBuyerSex { get; set; }
        public string DefaultBuyerEMail { get; set; }
        public string DefaultBuyerPhone { get; set; }
        /// <summary>
        /// The zip ID is a nullable double, unlike Zip.ZipID, which is an int.
        /// </summary>
        public double? DefaultBuyerAddrZipID { get; set; }
        public string DefaultBuyerAddrZipCode { get; set; }
        public string DefaultBuyerAddrCity { get; set; }
        public string DefaultBuyerAddrCityArea { get; set; }
        public string DefaultBuyerAddr { get; set; }
        #endregion

        #region 結果定義
        /// <summary>
        /// 處理結果定義。
        /// </summary>
        public FormStatus Status { get; set; }

        /// <summary>
        /// 系統用錯誤訊息。
        /// </summary>
        public string ErrMsg { get; set; }

        /// <summary>
        /// 顯示給前台的錯誤訊息。
        /// </summary>
        public string CustMsg { get; set; }

        /// <summary>
        /// Byte-valued result codes. 0 is the normal case, 1 to 6 are specific rejection reasons,
        /// and 255 is the system-error code.
        /// </summary>
        public enum FormStatus : byte
        {
            正常 = 0,

            競標活動不存在 = 1,

            競標活動被凍結 = 2,

            競標活動不可付款 = 3,

            目前付款人順位不是目標會員 = 4,

            已有訂單 = 5,

            不在可付款時間內 = 6,

            系統發生錯誤 = 255
        }
        #endregion

        /// <summary>
        /// One available payment option, pairing a method code with its display name.
        /// </summary>
        public class PaymentMethodInfo
        {
            /// <summary>
            /// 支付方式代碼。
            /// </summary>
            public string PaymentMethod { get; set; }

            /// <summary>
            /// 支付方式名稱。
            /// </summary>
            public string PaymentMethodName { get; set; }

        }
    }
}
